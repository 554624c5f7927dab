/*
 * Makes an entity hop away from whoever damaged or repaired it. The replication handler passes the
 * other entity's id, that entity's position is looked up, and the direction away from it is
 * normalized. The transform replication component is then asked to jump 0.3 units in that
 * direction. Repairs reuse the damage path, so both events trigger the same hop.
 */
using System;
using Game.Managers.EntityManager.Entities.Classes;
using UnityEngine;
using Zenject;

namespace Game.Managers.EntityManager.Entities.Components
{
    public class JumpDamageEffectComponent : IDisposable, IComponent
    {
        private readonly DiContainer _diContainer;
        private readonly IEntity _entity;
        private readonly StaticTransformReplicationComponent _transformReplicationHandler;

        private EntityManager _entityManager;

        public JumpDamageEffectComponent(IEntity entity, StaticTransformReplicationComponent transformReplicationHandler)
        {
            _entity = entity;
            _transformReplicationHandler = transformReplicationHandler;
            _entity.GetReplicationHandler().DamageReceiveHandler += OnDamageReceive;
            _entity.GetReplicationHandler().RepairReceiveHandler += OnRepairReceive;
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
            _entity.GetReplicationHandler().RepairReceiveHandler -= OnRepairReceive;
        }

        private void OnRepairReceive(ulong obj)
        {
            OnDamageReceive(obj);
        }

        private void OnDamageReceive(ulong obj)
        {
            // The entity manager is fetched on the first hit, through BaseEntity, and kept
            // afterwards.
            if (_entityManager == null)
            {
                _entityManager = (_entity as BaseEntity).GetEntityManager();
            }

            var inflictor = _entityManager.GetById(obj);
            // An inflictor id the manager does not know produces no hop.
            if (inflictor != null)
            {
                Vector3 delta = _entity.GetTransform().position - inflictor.GetTransform().position;
                delta.Normalize();

                // When the two positions coincide, normalizing leaves a zero vector, so a random
                // direction in the XY plane is used instead.
                if (delta.magnitude < 0.01f)
                {
                    delta = UnityEngine.Random.insideUnitCircle;
                    delta.Normalize();
                }

                // The hop is the unit direction scaled to a length of 0.3.
                _transformReplicationHandler.Jump(delta * 0.3f);
            }
        }
    }
}
