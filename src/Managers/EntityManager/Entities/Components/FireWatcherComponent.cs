/*
 * Turns the first child of a fire tower entity about its z axis toward the angle the server
 * replicates. Each replication stores the target rotation with a fixed offset applied. The first
 * replication after construction or reinitialization snaps straight to it, and later ones are
 * approached gradually in Tick. Reinitialization resets the target and re-arms the snap.
 */
using System;
using Game.Managers.EntityManager.Entities.Classes;
using Game.Managers.InputManager;
using UnityEngine;
using Zenject;

namespace Game.Managers.EntityManager.Entities.Components
{
    public class FireWatcherComponent : IDisposable, ITickable, IComponent
    {
        private readonly Transform _controlTransform;
        private readonly IEntity _entity;
        private readonly Quaternion _rotateOffset;
        private Quaternion _latestServerRotation;

        /// <summary>
        /// Interpolation rate per second; Tick multiplies it by the frame time.
        /// </summary>
        private readonly float _lerpSpeed = 30f;
        private bool _isFirstReplication = true;

        public FireWatcherComponent(IEntity entity, Quaternion rotateOffset)
        {
            _entity = entity;
            _controlTransform = entity.GetTransform().GetChild(0);
            _rotateOffset = rotateOffset;

            _entity.ReinitializeHandler += Reset;
            _entity.GetReplicationHandler().FireTowerReplicationHandler += OnFireTowerReplicationHandler;
        }

        public void LateTick()
        {
        }

        public bool IsTickable()
        {
            return true;
        }

        public bool IsLateTickable()
        {
            return false;
        }

        public void Initialize()
        {
        }

        public void Dispose()
        {
            _entity.ReinitializeHandler -= Reset;
            _entity.GetReplicationHandler().FireTowerReplicationHandler -= OnFireTowerReplicationHandler;
        }

        public void Tick()
        {
            ProcessMovement();
        }

        private void ProcessMovement()
        {
            // No smoothing runs before the first replication, while the target is still identity.
            if (!_isFirstReplication)
            {
                // Only the z Euler angle is compared, since the server angle sets only that axis;
                // when the angles already match, the lerp is skipped.
                if (!Mathf.Approximately(_latestServerRotation.eulerAngles.z, _controlTransform.rotation.eulerAngles.z))
                {
                    // Quaternion.Lerp clamps its factor to 1. At 60 fps the factor is about 0.5,
                    // so the child moves halfway to the target each frame, and a very long frame
                    // snaps it there.
                    _controlTransform.rotation = Quaternion.Lerp(_controlTransform.rotation,
                        _latestServerRotation, Time.deltaTime * _lerpSpeed);
                }
            }
        }

        private void Reset()
        {
            _latestServerRotation = Quaternion.identity;
            _isFirstReplication = true;
        }

        private void OnFireTowerReplicationHandler(FireTowerComponentRepl obj)
        {
            if (obj.CurrentAngle != null)
            {
                // The server angle is in radians; π/2 becomes 90 degrees about z, with the offset
                // applied on top.
                _latestServerRotation = _rotateOffset * Quaternion.Euler(new Vector3(0, 0, obj.CurrentAngle.Value * Mathf.Rad2Deg));
            }

            // A replication without an angle still ends the first-replication phase and snaps to
            // whatever target is stored.
            if (_isFirstReplication)
            {
                _controlTransform.rotation = _latestServerRotation;
            }

            _isFirstReplication = false;
        }
    }
}
