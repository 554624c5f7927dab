/*
 * On death, stops the entity's particle systems, schedules the entity's removal through its
 * EntityManager and plays a death effect at its position. On reinitialization, it restarts those
 * particle systems. The removal delay and the value passed to the effect come from the same
 * timeout. Handlers are attached in the constructor and detached in Dispose.
 */
using System;
using Game.Effects.FXPlayer;
using Game.Managers.EntityManager.Entities.Classes;
using UnityEngine;
using Zenject;

namespace Game.Managers.EntityManager.Entities.Components
{
    public class DeathEffectComponent : IDisposable, IComponent
    {
        private readonly GameObject _deathEffect;
        private readonly DiContainer _diContainer;
        private readonly float _deathTimeout = 3;
        private readonly IEntity _entity;
        private readonly FXPlayer _fxPlayer;
        private readonly ParticleSystem[] _particleSystems;
        private EntityManager _entityManager;

        public DeathEffectComponent(IEntity entity,
            FXPlayer fxPlayer, GameObject deathEffect, float deathEffectTimeout, ParticleSystem[] pSystems)
        {
            _entity = entity;
            _fxPlayer = fxPlayer;
            _deathEffect = deathEffect;
            _deathTimeout = deathEffectTimeout;
            _particleSystems = pSystems;
            _entity.GetReplicationHandler().DeathHandler += OnDeath;
            _entity.ReinitializeHandler += OnReset;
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
            _entity.GetReplicationHandler().DeathHandler -= OnDeath;
            _entity.ReinitializeHandler -= OnReset;
        }

        /// <summary>
        /// Reports that the component needs no Initialize call but does need Dispose.
        /// </summary>
        public bool IsInitializable()
        {
            return false;
        }

        public bool IsDisposable()
        {
            return true;
        }

        private void OnReset()
        {
            if (_particleSystems != null)
            {
                foreach (var system in _particleSystems)
                {
                    // Clear drops particles from the previous life, and emission is switched back
                    // on before Play because OnDeath stopped the systems.
                    system.Clear();
                    var emission = system.emission;
                    emission.enabled = true;
                    system.Play();
                }
            }
        }

        private void OnDeath()
        {
            // The entity manager is fetched on the first death and cached, which needs the entity
            // to be a BaseEntity.
            if (_entityManager == null)
                _entityManager = (_entity as BaseEntity).GetEntityManager();
            if (_particleSystems != null)
            {
                foreach (var system in _particleSystems)
                    system.Stop();
            }

            // A timeout of zero or less schedules no removal here and passes -1 to Play; e.g. a
            // timeout of 3 schedules removal with 3 and passes 3 to Play.
            if (_deathTimeout > 0)
                _entityManager.SetRemoveTimeout(_entity.GetId(), _deathTimeout);
            if (_deathEffect != null)
                _fxPlayer.Play(_deathEffect, new VectorPositionProvider(_entity.GetTransform().position),
                    _deathTimeout > 0 ? _deathTimeout : -1);
        }
    }
}
