/*
 * Moves a character toward the position and rotation last received from the server, smoothing the
 * gap every Tick. OnTransformReplicated only stores the newest server values, snapping the
 * transform on the first one, and ProcessMovement reads them from Tick. The shared
 * _isFirstReplication flag keeps Tick idle until a first update arrives, and Reset sets it again
 * when the entity reinitializes. BlockLocalRotation starts a countdown that Tick lowers each
 * frame; while it runs, server rotation applies even to the local player.
 */
using System;
using DG.Tweening;
using Game.Managers.EntityManager.Entities.Classes;
using Game.Managers.InputManager;
using Game.Managers.PingManager;
using UnityEngine;
using Zenject;

namespace Game.Managers.EntityManager.Entities.Components
{
    /// <summary>
    /// Follows server-sent position and rotation for a character; for the local player, look input
    /// drives rotation unless it is blocked or the character's transport status is other than Free
    /// or None.
    /// </summary>
    public class CharacterTransformReplicationComponent : IDisposable, ITickable, IComponent
    {
        private readonly CharacterReplicationComponent _characterReplicationHandler;
        private readonly IEntity _entity;
        private readonly IInputManager _inputManager;
        private readonly PingManager.PingManager _pingManager;
        private readonly float _lerpSpeed = 25f;
        private readonly Quaternion _rotateOffset;
        private readonly float _smoothTime = 0.08f;
        private Vector3 _currentVelocity;
        private bool _isFirstReplication = true;
        private Vector2 _latestServerPosition;
        private Quaternion _latestServerRotation;
        /// <summary>
        /// Seconds left during which look input may not rotate the local player; Tick lowers it by
        /// Time.deltaTime, so it can end slightly below zero.
        /// </summary>
        private float _localRotationBlockTimeout;

        public CharacterTransformReplicationComponent(IEntity entity, Quaternion rotateOffset, PingManager.PingManager pingManager, IInputManager inputManager, CharacterReplicationComponent characterReplicationHandler, float angularLerpSpeed = 25f)
        {
            // Overwrites the field initializer, so the constructor argument (default 25) is the
            // value actually used.
            _lerpSpeed = angularLerpSpeed;
            _entity = entity;
            _rotateOffset = rotateOffset;
            _pingManager = pingManager;
            _inputManager = inputManager;
            _characterReplicationHandler = characterReplicationHandler;
            // Both subscriptions are removed again in Dispose; without that call the handlers stay
            // attached to the entity.
            _entity.GetReplicationHandler().TransformReplicationHandler += OnTransformReplicated;
            _entity.ReinitializeHandler += Reset;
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
            _entity.GetReplicationHandler().TransformReplicationHandler -= OnTransformReplicated;
            _entity.ReinitializeHandler -= Reset;
        }

        public void Tick()
        {
            // ProcessMovement checks the block before this frame's decrement, so blocking holds
            // for every tick in which the remaining time is still positive.
            ProcessMovement();
            if (_localRotationBlockTimeout > 0)
                _localRotationBlockTimeout -= Time.deltaTime;
        }

        private void ProcessMovement()
        {
            if (!_isFirstReplication)
            {
                // Squared distance in the XY plane; 0.01 squared equals a gap of 0.1 world units,
                // below which the position is left alone.
                var distance = ((Vector2)_entity.GetTransform().position - _latestServerPosition).sqrMagnitude;
                if (distance > 0.01f)
                {
                    // Velocity is seeded only when SmoothDamp has none, from the difference of the
                    // current and server positions multiplied by the ping value; after that,
                    // SmoothDamp keeps it up to date through the ref argument.
                    if (_currentVelocity == Vector3.zero)
                    {
                        _currentVelocity = (Vector3)((Vector2)_entity.GetTransform().position - _latestServerPosition);
                        _currentVelocity *= _pingManager.Ping;
                    }

                    // Smooth time is 0.08; the Vector2 target converts with z = 0, so the
                    // transform's z is eased toward 0 as well.
                    _entity.GetTransform().position = Vector3.SmoothDamp(
                        _entity.GetTransform().position,
                        _latestServerPosition,
                        ref _currentVelocity, _smoothTime);
                }

                // Look-driven rotation needs an expired block and the local player; a null
                // replication component counts as free transport.
                if (_localRotationBlockTimeout <= 0 && _entity.GetIsLocalPlayer())
                {
                    if (_characterReplicationHandler == null ||
                        _characterReplicationHandler.GetTransportStatus() == CharacterReplicationComponent.ETransportStatus.Free ||
                        _characterReplicationHandler.GetTransportStatus() == CharacterReplicationComponent.ETransportStatus.None)
                    {
                        var direction = _inputManager.GetLookDirection();
                        // Atan2 gives the look angle in radians; e.g. direction (0, 1) yields π/2,
                        // which becomes a 90° z rotation before _rotateOffset is put in front.
                        var angle = Mathf.Atan2(direction.y, direction.x);
                        _entity.GetTransform().rotation = _rotateOffset * Quaternion.Euler(0, 0, angle * Mathf.Rad2Deg);
                        // Returning here skips the server rotation lerp below, so input rotation
                        // fully replaces replicated rotation for this frame.
                        return;
                    }
                }

                if (!Mathf.Approximately(_latestServerRotation.eulerAngles.z,
                    _entity.GetTransform().rotation.eulerAngles.z))
                {
                    // The factor is deltaTime times _lerpSpeed; at 60 fps with 25, each frame
                    // covers about 42% of the remaining angle, and Quaternion.Lerp clamps the
                    // factor to 1 on long frames.
                    _entity.GetTransform().rotation = Quaternion.Lerp(_entity.GetTransform().rotation,
                        _latestServerRotation,
                        Time.deltaTime * _lerpSpeed);
                }
            }
        }

        private void Reset()
        {
            // Killing with completion jumps a running punch tween to its end so it stops moving
            // the transform after reinitialization.
            if (DOTween.IsTweening(_entity.GetTransform()))
                DOTween.Kill(_entity.GetTransform(), true);
            _latestServerPosition = Vector3.zero;
            _currentVelocity = Vector3.zero;
            _latestServerRotation = Quaternion.identity;
            // With the flag set again, the next replication snaps the transform instead of
            // smoothing from the old location.
            _isFirstReplication = true;
        }

        private void OnTransformReplicated(TransformComponentRepl obj)
        {
            // Position arrays of any other length keep the previous target.
            if (obj.Position.Count == 2) _latestServerPosition = new Vector3(obj.Position[0], obj.Position[1]);
            // Rotation arrives in radians about z and is stored already combined with
            // _rotateOffset, the same way the look-input path builds it.
            if (obj.Rotation != null) _latestServerRotation = _rotateOffset * Quaternion.Euler(0, 0, obj.Rotation.Value * Mathf.Rad2Deg);
            if (_isFirstReplication)
            {
                _entity.GetTransform().position = _latestServerPosition;
                _entity.GetTransform().rotation = _latestServerRotation;
            }

            _isFirstReplication = false;
        }

        public void Jump(Vector3 direction)
        {
            // Skipped while any tween runs on the transform, so punches never stack; the punch
            // lasts 0.2.
            if (!DOTween.IsTweening(_entity.GetTransform()))
                _entity.GetTransform().DOPunchPosition(direction, 0.2f);
        }

        public void BlockLocalRotation(float localRotationBlockTimeout)
        {
            // Overwrites rather than adds, so a shorter value cuts an existing block short.
            _localRotationBlockTimeout = localRotationBlockTimeout;
        }
    }
}
