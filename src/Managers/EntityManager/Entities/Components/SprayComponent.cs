/*
 * Shows a spray visual effect through the FX player between replicated spray start and stop
 * events. The effect follows the optional FX transform, or the entity's own transform when none is
 * given, for both position and rotation. Despawn and reinitialize stop it the same way a spray
 * stop does.
 */
using System;
using Game.Effects.FXPlayer;
using Game.Managers.EntityManager.Entities.Classes;
using UnityEngine;

namespace Game.Managers.EntityManager.Entities.Components
{
    public class SprayComponent : IDisposable, IComponent
    {
        private readonly IEntity _entity;
        private readonly FXPlayer _fxPlayer;
        private readonly Transform _fxTransform;
        /// <summary>
        /// Non-null while an effect is playing. It keeps a second start from creating another
        /// effect.
        /// </summary>
        private FXPlayable _currentFx;
        private GameObject _sprayEffect;

        public SprayComponent(IEntity entity, FXPlayer fxPlayer, Transform fxTransform, GameObject sprayEffect)
        {
            _entity = entity;
            _fxPlayer = fxPlayer;
            _fxTransform = fxTransform;
            _sprayEffect = sprayEffect;
            _entity.ReinitializeHandler += Reset;
            _entity.DespawnedHandler += OnDespawned;
            _entity.GetReplicationHandler().SprayStartHandler += OnSprayStarted;
            _entity.GetReplicationHandler().SprayStopHandler += OnSprayStopped;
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
            _entity.ReinitializeHandler -= Reset;
            _entity.DespawnedHandler -= OnDespawned;
        }

        private void OnSprayStopped()
        {
            if (_currentFx != null)
            {
                _currentFx.Stop();
                _currentFx = null;
            }
        }

        private void OnSprayStarted()
        {
            if (_currentFx == null)
            {
                // -1 is passed as the duration, and the effect is ended by OnSprayStopped.
                _currentFx = _fxPlayer.Play(_sprayEffect, new TransformPositionProvider(_fxTransform != null ? _fxTransform : _entity.GetTransform()),
                    -1, new TransformRotationProvider(_fxTransform != null ? _fxTransform : _entity.GetTransform()));
            }
        }

        private void OnDespawned()
        {
            OnSprayStopped();
        }

        private void Reset()
        {
            // Reinitializing stops any leftover effect, so a reused entity starts without spray.
            OnSprayStopped();
        }
    }
}
