/*
 * Plays a configured effect at the entity's current position whenever the entity receives damage
 * or repair. Both replication handlers are attached in the constructor and removed in Dispose.
 */
using System;
using Game.Effects.FXPlayer;
using Game.Managers.EntityManager.Entities.Classes;
using UnityEngine;

namespace Game.Managers.EntityManager.Entities.Components
{
    public class DamageEffectComponent : IDisposable, IComponent
    {
        private readonly IEntity _entity;
        private readonly GameObject _effect;
        private readonly FXPlayer _fxPlayer;
        private EntityManager _entityManager;

        public DamageEffectComponent(IEntity entity, FXPlayer fxPlayer, GameObject effect)
        {
            _entity = entity;
            _fxPlayer = fxPlayer;
            _effect = effect;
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

        /// <summary>
        /// Repair reuses the damage path, so both events show the same effect; the received value
        /// is ignored in both.
        /// </summary>
        private void OnRepairReceive(ulong obj)
        {
            OnDamageReceive(obj);
        }

        private void OnDamageReceive(ulong obj)
        {
            // A null effect makes both events do nothing; the provider is built from the position
            // value at that moment, not from the transform.
            if (_effect != null)
                _fxPlayer.Play(_effect, new VectorPositionProvider(_entity.GetTransform().position));
        }
    }
}
