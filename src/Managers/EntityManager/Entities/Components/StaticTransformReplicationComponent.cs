/*
 * Applies replicated 2D position and Z rotation directly to an entity's transform, with no
 * interpolation, and offers a short punch "jump". On reinitialize it completes any running
 * transform tween, so a reused entity starts from the tween's end pose.
 */
using System;
using DG.Tweening;
using Game.Managers.EntityManager.Entities.Classes;
using UnityEngine;

namespace Game.Managers.EntityManager.Entities.Components
{
  public class StaticTransformReplicationComponent : IDisposable, IComponent
  {
    private readonly IEntity _entity;
    private readonly Quaternion _rotateOffset;

    public StaticTransformReplicationComponent(IEntity entity, Quaternion rotateOffset)
    {
      _entity = entity;
      _rotateOffset = rotateOffset;
      _entity.GetReplicationHandler().TransformReplicationHandler += OnTransformReplicated;
      _entity.ReinitializeHandler += Reset;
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
      _entity.GetReplicationHandler().TransformReplicationHandler -= OnTransformReplicated;
      _entity.ReinitializeHandler -= Reset;
    }

    private void Reset()
    {
      // Kill with complete=true jumps the tween to its end values instead of leaving the transform
      // mid-punch.
      if (DOTween.IsTweening(_entity.GetTransform()))
      {
        DOTween.Kill(_entity.GetTransform(), true);
      }
    }

    private void OnTransformReplicated(TransformComponentRepl obj)
    {
      // Position is applied only when it holds exactly two floats, and Z becomes 0. Any other
      // count leaves the position unchanged.
      if (obj.Position.Count == 2)
      {
        _entity.GetTransform().position = new Vector3(obj.Position[0], obj.Position[1]);
      }

      if (obj.Rotation != null)
      {
        // Rotation arrives in radians about Z, so π/2 becomes 90 degrees, and then the fixed
        // offset is multiplied in on the left.
        _entity.GetTransform().rotation = _rotateOffset * Quaternion.Euler(0, 0, obj.Rotation.Value * Mathf.Rad2Deg);
      }
    }

    public void Jump(Vector3 direction)
    {
      // Skipped while any tween is running on the transform, so jumps do not stack. Each punch
      // lasts 0.2 seconds.
      if (!DOTween.IsTweening(_entity.GetTransform()))
      {
        _entity.GetTransform().DOPunchPosition(direction, 0.2f);
      }
    }
  }
}
