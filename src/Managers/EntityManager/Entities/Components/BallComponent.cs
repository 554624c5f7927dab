/*
 * Drives a ball's Spine animation from replicated transform updates. The animation speed follows
 * how far the ball moved since the last update, and the entity rotates to face the direction of
 * movement. Tick is empty and IsTickable returns false, so all work happens in the replication
 * callback. Initialize and reinitialize both freeze the animation by setting its time scale to
 * zero.
 */
using Game.Managers.EntityManager.Entities.Classes;
using ServerDefinitions;
using System;
using UnityEngine;
using Zenject;

namespace Game.Managers.EntityManager.Entities.Components
{
    public class BallComponent : ITickable, IComponent, IInitializable, IDisposable
    {
        private readonly Spine.Unity.SkeletonAnimation _animation;
        private readonly IEntity _entity;
        private readonly Quaternion _rotationOffset;
        private Vector2 _latestPosition;

        public BallComponent(Spine.Unity.SkeletonAnimation animation, IEntity entity, Quaternion rotationOffset)
        {
            _animation = animation;
            _entity = entity;
            _rotationOffset = rotationOffset;

            _latestPosition = _entity.GetTransform().position;
        }

        public void LateTick()
        {
        }

        public bool IsTickable()
        {
            return false;
        }

        public bool IsLateTickable()
        {
            return false;
        }

        public void Dispose()
        {
            _entity.ReinitializeHandler -= OnReset;
            _entity.GetReplicationHandler().TransformReplicationHandler -= OnTransformReplicated;
        }

        public void Initialize()
        {
            _entity.ReinitializeHandler += OnReset;
            _entity.GetReplicationHandler().TransformReplicationHandler += OnTransformReplicated;
            _animation.timeScale = 0;
        }

        private void OnTransformReplicated(TransformComponentRepl obj)
        {
            if (obj.Position.Count == 2)
            {
                Vector2 position = new Vector2(obj.Position[0], obj.Position[1]);
                Vector2 offset = position - _latestPosition;
                // Movement is mapped to a target speed between 0 and 1: a step of 0.0625 units
                // gives 0.5, and 0.125 or more gives 1. The time scale then moves toward that
                // target by a fraction deltaTime*10 per update, which is about one sixth of the
                // gap at 60 fps.
                float timeScale = Mathf.Clamp(offset.magnitude / 0.125f, 0f, 1f);
                _animation.timeScale = Mathf.Lerp(_animation.timeScale, timeScale, (Time.deltaTime * 10));

                _latestPosition = position;

                // Skipped when the ball has not moved, because Atan2(0,0) returns 0 and would turn
                // the ball toward angle 0.
                if (offset.sqrMagnitude > 0f)
                {
                    float angle = Mathf.Atan2(offset.y, offset.x);
                    _entity.GetTransform().rotation = Quaternion.Lerp(_entity.GetTransform().rotation,
                        _rotationOffset * Quaternion.Euler(0f, 0f, angle * Mathf.Rad2Deg), 25f * Time.deltaTime);
                }
            }
        }

        public void Tick()
        {
        }

        private void OnReset()
        {
            _latestPosition = _entity.GetTransform().position;
            _animation.timeScale = 0f;
        }
    }
}
