/*
 * Smooths an entity's transform toward the position and, optionally, the rotation received from
 * the server. OnTransformReplicated stores the newest values and snaps the transform on the first
 * one. Tick then eases position with SmoothDamp and rotation with Quaternion.Lerp. Reset, hooked
 * to entity reinitialization, finishes any running tween and makes the next update snap again.
 * With replicateRotation false, the stored rotation still updates but is never applied.
 */
using System;
using DG.Tweening;
using Game.Managers.EntityManager.Entities.Classes;
using Game.Managers.PingManager;
using UnityEngine;
using Zenject;

namespace Game.Managers.EntityManager.Entities.Components
{
    public class DynamicTransformReplicationComponent : IDisposable, ITickable, IComponent
    {
        private readonly IEntity _entity;
        /// <summary>
        /// Rotation easing rate, multiplied by Time.deltaTime every Tick.
        /// </summary>
        private readonly float _lerpSpeed;
        private readonly float _smoothTime = 0.08f;
        private readonly bool _replicateRotation;
        private readonly PingManager.PingManager _pingManager;
        private readonly Quaternion _rotateOffset;
        private Vector3 _currentVelocity;
        private Vector2 _latestServerPosition;
        private Quaternion _latestServerRotation;
        private bool _isFirstReplication = true;

        public DynamicTransformReplicationComponent(IEntity entity, Quaternion rotateOffset,
            PingManager.PingManager pingManager, float lerpSpeed = 25f, bool replicateRotation = true)
        {
            _entity = entity;
            _rotateOffset = rotateOffset;
            _pingManager = pingManager;
            _lerpSpeed = lerpSpeed;
            _replicateRotation = replicateRotation;
            _entity.GetReplicationHandler().TransformReplicationHandler += OnTransformReplicated;
            _entity.ReinitializeHandler += Reset;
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

        public void LateTick()
        {
        }

        public void Dispose()
        {
            _entity.GetReplicationHandler().TransformReplicationHandler -= OnTransformReplicated;
            _entity.ReinitializeHandler -= Reset;
        }

        public void Tick()
        {
            ProcessMovement();
        }

        private void ProcessMovement()
        {
            // Nothing moves before the first server update, since there is no target yet.
            if(!_isFirstReplication)
            {
                var distance = ((Vector2)_entity.GetTransform().position - _latestServerPosition).sqrMagnitude;
                // A squared XY gap of 0.01 equals 0.1 units; entities closer than that are left
                // where they are.
                if (distance > 0.01f)
                {
                    // When SmoothDamp has no velocity, it is seeded from the offset toward the
                    // server position multiplied by the ping value.
                    if (_currentVelocity == Vector3.zero)
                    {
                        _currentVelocity = (Vector3) (_latestServerPosition - (Vector2) _entity.GetTransform().position);
                        _currentVelocity *= _pingManager.Ping;
                    }

                    // SmoothDamp updates _currentVelocity through ref with a 0.08 smooth time; the
                    // Vector2 target converts with z = 0.
                    _entity.GetTransform().position = Vector3.SmoothDamp(
                            _entity.GetTransform().position,
                            _latestServerPosition,
                            ref _currentVelocity, _smoothTime);
                }

                // Only z angles are compared. At 60 fps with the default speed 25, the factor is
                // about 0.42, so each frame covers roughly 42% of the remaining rotation.
                if (!Mathf.Approximately(_latestServerRotation.eulerAngles.z,
                    _entity.GetTransform().rotation.eulerAngles.z) && _replicateRotation)
                {
                    _entity.GetTransform().rotation = Quaternion.Lerp(_entity.GetTransform().rotation,
                        _latestServerRotation,
                        Time.deltaTime * _lerpSpeed);
                }
            }
        }

        private void Reset()
        {
            // Killing with completion jumps a running punch to its end so it does not move the
            // transform after the next snap.
            if (DOTween.IsTweening(_entity.GetTransform()))
                DOTween.Kill(_entity.GetTransform(), true);
            _latestServerPosition = Vector3.zero;
            _currentVelocity = Vector3.zero;
            _latestServerRotation = Quaternion.identity;
            _isFirstReplication = true;
        }

        private void OnTransformReplicated(TransformComponentRepl obj)
        {
            // A position with other than two values keeps the previous target.
            if (obj.Position.Count == 2) _latestServerPosition = new Vector3(obj.Position[0], obj.Position[1]);
            // Radians about z become degrees, e.g. π becomes 180°, with _rotateOffset put in
            // front.
            if (obj.Rotation != null) _latestServerRotation = _rotateOffset * Quaternion.Euler(0, 0, obj.Rotation.Value * Mathf.Rad2Deg);
            // The first update places the entity directly instead of gliding from wherever it was
            // before.
            if (_isFirstReplication)
            {
                _entity.GetTransform().position = _latestServerPosition;
                if(_replicateRotation)
                    _entity.GetTransform().rotation = _latestServerRotation;
            }

            _isFirstReplication = false;
        }

        public void Jump(Vector3 direction)
        {
            // A jump starts only when no tween runs on the transform, so repeated jumps do not
            // stack; the punch lasts 0.2.
            if (!DOTween.IsTweening(_entity.GetTransform()))
                _entity.GetTransform().DOPunchPosition(direction, 0.2f);
        }
    }
}
