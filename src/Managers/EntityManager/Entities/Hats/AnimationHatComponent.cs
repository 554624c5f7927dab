/*
 * Switches a hat's Spine animation between "walk" and "idle" depending on whether the hat's
 * transform moved since the last tick, with a short debounce against flicker. It hooks the hat's
 * reinitialize and despawn events when constructed and unhooks them in Dispose. Reinitialize
 * resets the stored position and forces idle for each new spawn.
 */
using System;
using Spine.Unity;
using UnityEngine;
using Zenject;

namespace Game.Managers.EntityManager.Entities.Hats
{
    public class AnimationHatComponent : IDisposable, ITickable
    {
        private readonly SkeletonAnimation _animation;
        private readonly BaseHat _hat;
        /// <summary>
        /// Seconds a changed movement state must last before the animation switches. It goes back
        /// to 0.1 as soon as the state matches again.
        /// </summary>
        private float _changeTimeout = 0.1f;
        private bool _isMoving;
        private Vector3 _latestTransformPosition;

        public AnimationHatComponent(BaseHat hat, SkeletonAnimation animation)
        {
            _hat = hat;
            _animation = animation;
            _hat.DespawnedHandler += OnDespawned;
            _hat.ReinitializeHandler += Reinitialize;
        }

        public void Dispose()
        {
            _hat.ReinitializeHandler -= Reinitialize;
            _hat.DespawnedHandler -= OnDespawned;
        }

        public void Tick()
        {
            // Only x and y are compared through the Vector2 conversion, so z motion is ignored. A
            // shift above 0.001 units counts as moving.
            var isMoving = Vector2.Distance(_hat.transform.position, _latestTransformPosition) > 0.001f;
            if (isMoving != _isMoving)
            {
                // Example: at 60 fps (about 0.0167 s per tick), the new state must hold for
                // roughly six to seven ticks in a row before the timeout drops below zero.
                _changeTimeout -= Time.deltaTime;
                if (_changeTimeout < 0)
                {
                    _animation.AnimationName = isMoving ? "walk" : "idle";
                    _isMoving = isMoving;
                    _changeTimeout = 0.1f;
                }
            }
            else
            {
                _changeTimeout = 0.1f;
            }


            // Stored on every tick in both branches, so movement is always measured over a single
            // frame.
            _latestTransformPosition = _hat.transform.position;
        }

        public void Reinitialize()
        {
            // Resetting the reference stops a reused pooled hat from reading the jump from its
            // previous location as movement.
            _latestTransformPosition = _hat.transform.position;
            _isMoving = false;
            _animation.AnimationName = "idle";
        }

        public void OnDespawned()
        {
        }
    }
}
