/*
 * Delays an area attack effect: when the entity's replication handler reports attack id 1 and an
 * effect prefab is set, a countdown of 0.5 seconds starts. When the countdown reaches zero, Tick
 * plays the effect at the entity's current position and shakes the camera. Initialize adds the
 * attack subscription and Dispose removes it, so attacks are only seen after Initialize has run.
 */
using System;
using Game.Effects.FXPlayer;
using Game.Managers.CameraFollowManager;
using Game.Managers.EntityManager.Entities.Classes;
using UnityEngine;
using Zenject;

namespace Game.Managers.EntityManager.Entities.Components
{
    public class AOEAttackComponent : IInitializable, IDisposable, ITickable, IComponent
    {
        private readonly CameraFollowManager.CameraFollowManager _cameraFollowManager;
        private readonly IEntity _entity;
        private readonly FXPlayer _fxPlayer;
        private GameObject _attackEffect;
        /// <summary>
        /// Seconds left before the effect fires; zero or below means nothing is pending. A second
        /// attack during a countdown resets it to 0.5 instead of queuing another effect.
        /// </summary>
        private float _runDelay = 0f;

        public AOEAttackComponent(IEntity entity, FXPlayer fxPlayer, GameObject attackEffect, CameraFollowManager.CameraFollowManager cameraFollowManager)
        {
            _entity = entity;
            _fxPlayer = fxPlayer;
            _cameraFollowManager = cameraFollowManager;
            _attackEffect = attackEffect;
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

        public void Dispose()
        {
            _entity.GetReplicationHandler().AttackHandler -= OnAttack;
        }

        public void Initialize()
        {
            _entity.GetReplicationHandler().AttackHandler += OnAttack;
        }

        public void Tick()
        {
            if (_runDelay > 0)
            {
                _runDelay -= Time.deltaTime;
                // Fires once per countdown: with 0.02 left and deltaTime 0.033 the value becomes
                // -0.013, the effect plays, and later ticks skip because the outer check fails.
                if (_runDelay <= 0)
                {
                    _fxPlayer.Play(_attackEffect, new VectorPositionProvider(_entity.GetTransform().position));
                    _cameraFollowManager.Shake();
                }
            }
        }

        private void OnAttack(float x, float y, uint attackId)
        {
            if (attackId == 1 && _attackEffect != null)
            {
                _runDelay = .5f;
            }
        }
    }
}
