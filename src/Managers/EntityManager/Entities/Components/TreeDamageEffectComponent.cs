/*
 * Shakes the direct children of a tree entity away from whoever damaged or repaired it. Both
 * events go through OnDamageReceive, which looks up the source entity by id and starts a staggered
 * punch on each child. Children that are still tweening are skipped.
 */
using System;
using System.Linq;
using DG.Tweening;
using Game.Managers.EntityManager.Entities.Classes;
using UnityEngine;

namespace Game.Managers.EntityManager.Entities.Components
{
  public class TreeDamageEffectComponent : IDisposable, IComponent
  {
    private readonly IEntity _entity;
    private readonly Transform[] _states;

    private EntityManager _entityManager;

    public TreeDamageEffectComponent(IEntity entity)
    {
      _entity = entity;
      _entity.GetReplicationHandler().DamageReceiveHandler += OnDamageReceive;
      _entity.GetReplicationHandler().RepairReceiveHandler += OnRepairReceive;

      // GetComponentsInChildren also returns the root itself. The parent test drops it along with
      // all deeper descendants and keeps the hierarchy order.
      _states = _entity.GetTransform().GetComponentsInChildren<Transform>()
        .Where(x => x.transform.parent == _entity.GetTransform()).ToArray();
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
      _entity.GetReplicationHandler().DamageReceiveHandler -= OnDamageReceive;
      _entity.GetReplicationHandler().RepairReceiveHandler -= OnRepairReceive;
    }

    private void OnRepairReceive(ulong obj)
    {
      OnDamageReceive(obj);
    }

    private void OnDamageReceive(ulong obj)
    {
      if (_entityManager == null)
      {
        _entityManager = (_entity as BaseEntity).GetEntityManager();
      }

      // An unknown id returns null, and then nothing happens.
      var fromEntity = _entityManager.GetById(obj);

      if (fromEntity != null)
      {
        var direction = _entity.GetTransform().position - fromEntity.GetTransform().position;
        // If both entities share a position, the direction stays zero and the punch does nothing
        // visible.
        direction.Normalize();

        for (int i = 0; i < _states.Length; i++)
        {
          var state = _states[i];
          // Copied so each completion callback sees its own index, because the for-loop variable
          // is shared across iterations.
          var idx = i;

          if (!DOTween.IsTweening(state))
          {
            // Later children shake harder and later. Child 0 moves 0.1 after 0.05 s, and child 2
            // moves 0.3 after 0.15 s, with each punch lasting 0.2 s.
            state.DOPunchPosition(direction * ((i + 1) * 0.1f), 0.2f).SetDelay((idx + 1) * 0.05f).OnComplete(() =>
            {
              // Snaps each child back to a layered depth at local (0, 0, -(i+1)), so child 2 ends
              // at z -3.
              state.transform.localPosition = Vector3.back * (idx + 1);
            });
          }
        }
      }
    }
  }
}
