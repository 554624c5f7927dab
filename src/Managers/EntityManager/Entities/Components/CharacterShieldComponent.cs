/*
 * Applies replicated shield state to a character by calling CharacterEquipmentComponent, which
 * owns the shield visuals. A non-negative active shield type equips that shield. A negative type,
 * death or despawn clears it back to the Hand shield. Subscriptions are made in the constructor
 * and removed in Dispose.
 */
using System;
using Game.Managers.EntityManager.Entities.Classes;
using Game.Managers.ItemManager;
using ServerDefinitions;
using Zenject;

namespace Game.Managers.EntityManager.Entities.Components
{
    public class CharacterShieldComponent : IInitializable, ITickable, IDisposable, IComponent
    {
        private readonly IEntity _entity;
        private readonly CharacterEquipmentComponent _equipComponent;
        private readonly ItemManager.ItemManager _itemManager;

        public CharacterShieldComponent(IEntity entity, ItemManager.ItemManager itemManager, CharacterEquipmentComponent equipComponent)
        {
            _equipComponent = equipComponent;
            _entity = entity;
            _itemManager = itemManager;

            _entity.GetReplicationHandler()
                .InventoryReplicationHandler += OnInventoryReplicated;
            
            _entity.DespawnedHandler += OnDespawned;

            _entity.GetReplicationHandler()
                .DeathHandler += OnDeath;
        }

        public void LateTick()
        {
        }

        public bool IsTickable()
        {
            return false;
        }

        public bool IsLateTickable()
        {
            return false;
        }

        public void Dispose()
        {
            _entity.DespawnedHandler -= OnDespawned;
            
            _entity.GetReplicationHandler()
                .InventoryReplicationHandler -= OnInventoryReplicated;

            _entity.GetReplicationHandler()
                .DeathHandler -= OnDeath;
        }

        public void Initialize()
        {
        }

        public void Tick()
        {
        }

        private void OnDespawned()
        {
            _equipComponent.ClearShield();
        }

        private void OnDeath()
        {
            _equipComponent.ClearShield();
        }

        private void OnInventoryReplicated(InventoryComponentRepl obj)
        {
            // A missing shield field leaves the current shield as it is, e.g. an update that
            // carries only a weapon change.
            if (obj.ActiveShieldType != null)
            {
                // Negative values, e.g. -1, mean no shield.
                if (obj.ActiveShieldType.Value < 0)
                {
                    _equipComponent.ClearShield();
                    return;
                }

                _equipComponent.EquipShield((ItemType) obj.ActiveShieldType.Value);
            }
        }
    }
}
