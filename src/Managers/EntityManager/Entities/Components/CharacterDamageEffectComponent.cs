/*
 * Flashes a character's material red whenever the replication handler reports damage received. The
 * subscription is made in the constructor rather than in Initialize, and Dispose removes it.
 */
using System;
using Game.Managers.EntityManager.Entities.Classes;
using UnityEngine;

namespace Game.Managers.EntityManager.Entities.Components
{
    public class CharacterDamageEffectComponent : IDisposable, IComponent
    {
        private readonly IEntity _entity;
        private readonly IMaterialAnimator _materialAnimator;
        private EntityManager _entityManager;

        public CharacterDamageEffectComponent(IEntity entity, IMaterialAnimator materialAnimator)
        {
            _entity = entity;
            _materialAnimator = materialAnimator;
            
            _entity.GetReplicationHandler()
                .DamageReceiveHandler += OnDamageReceive;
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
        }

        /// <summary>
        /// The argument is used as an entity id for the manager lookup; the manager is fetched on
        /// first damage and cached, which assumes the entity is a BaseEntity.
        /// </summary>
        private void OnDamageReceive(ulong obj)
        {
            if (_entityManager == null)
            {
                _entityManager = ((BaseEntity) _entity).GetEntityManager();
            }

            _materialAnimator.Flash(Color.red);

            _entityManager.GetById(obj);
        }
    }
}
