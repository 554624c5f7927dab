/*
 * Shows a trap as one of two child objects, child 0 for open and child 1 for closed. Replication
 * decides which one appears, and the open view shows only when the entity reports it is a friend.
 * Friend-status changes update the open view unless the trap is closed, and reinitialize hides
 * both.
 */
using System;
using Game.Managers.EntityManager.Entities.Classes;
using UnityEngine;

namespace Game.Managers.EntityManager.Entities.Components
{
  public class TrapComponent : IDisposable, IComponent
  {
    private readonly GameObject _closeState;
    private readonly IEntity _entity;
    private readonly GameObject _openState;

    /// <summary>
    /// True while something is trapped, and RefreshView uses it to leave the closed view alone.
    /// </summary>
    private bool _latestState;

    public TrapComponent(IEntity entity)
    {
      _entity = entity;
      _entity.GetReplicationHandler().TrapReplicationHandler += OnTrapReplicated;
      _entity.ReinitializeHandler += Reset;
      _entity.FriendStatusChangedSignal += RefreshView;

      // The trap needs at least two children in this order, or GetChild throws.
      _openState = entity.GetTransform().GetChild(0).gameObject;
      _closeState = entity.GetTransform().GetChild(1).gameObject;

      _openState.gameObject.SetActive(false);
      _closeState.gameObject.SetActive(false);
    }

    public bool IsTickable()
    {
      return false;
    }

    public bool IsLateTickable()
    {
      return false;
    }

    public void Initialize()
    {
    }

    public void Tick()
    {
    }

    public void LateTick()
    {
    }

    public void Dispose()
    {
      _entity.GetReplicationHandler().TrapReplicationHandler -= OnTrapReplicated;
      _entity.ReinitializeHandler -= Reset;
      _entity.FriendStatusChangedSignal -= RefreshView;
    }

    private void RefreshView()
    {
      if (!_latestState)
      {
        _openState.gameObject.SetActive(_entity.GetIsFriend());
      }
    }

    private void OnTrapReplicated(TrapComponentRepl obj)
    {
      // Both views are hidden first, so exactly one or none ends up active.
      _openState.gameObject.SetActive(false);
      _closeState.gameObject.SetActive(false);

      // A present TrappedId closes the trap regardless of friend status.
      if (obj.TrappedId != null)
      {
        _latestState = true;
        _closeState.gameObject.SetActive(true);
      }
      else
      {
        if (_entity.GetIsFriend())
        {
          _openState.gameObject.SetActive(true);
        }

        _latestState = false;
      }
    }

    private void Reset()
    {
      _openState.gameObject.SetActive(false);
      // _latestState keeps its value, and the next replication sets both views again.
      _closeState.gameObject.SetActive(false);
    }
  }
}
