/*
 * Keeps a character's weapon and shield visuals in step with replicated inventory data. Inventory
 * replication picks the equip asset for the active item, passes its attack animation to the
 * animator component and equips it through the equip system. Shields are set from outside through
 * EquipShield and ClearShield. Both paths refresh the equip colour afterwards, and Refresh
 * re-applies the stored weapon and shield. Other components read the current item type and equip
 * asset from here.
 */
using System;
using Game.Managers.EntityManager.Entities.Classes;
using Game.Managers.EntityManager.Entities.Shield;
using Game.Managers.ItemManager;
using Game.Managers.SpriteAtlasManager;
using ServerDefinitions;

namespace Game.Managers.EntityManager.Entities.Components
{
    public class CharacterEquipmentComponent : IDisposable, IComponent
    {
        private readonly ICharacterAnimatorComponent _animatorComponent;
        private readonly IEntity _entity;
        private readonly Game.Classes.EquipSystem.EquipColorComponent _equipColorComponent;
        private readonly Game.Classes.EquipSystem.EquipSystem _equipSystem;
        private readonly ItemManager.ItemManager _itemManager;
        private readonly ShieldManager _shieldManager;
        private readonly SpriteLoader _spriteLoader;
        /// <summary>
        /// The last asset passed to SetEquipment; null until the first inventory replication with
        /// an active item.
        /// </summary>
        private Game.Classes.EquipSystem.EquipAsset _currentEquipAsset;
        private ItemType _currentItemType;
        /// <summary>
        /// The current shield; ClearShield stores the Hand shield here rather than null.
        /// </summary>
        private Shield.Shield _currentShield;
        private ItemType _currentShieldItemType;

        public CharacterEquipmentComponent(IEntity entity, ItemManager.ItemManager itemManager, ShieldManager shieldManager,
            Game.Classes.EquipSystem.EquipSystem equipSystem, ICharacterAnimatorComponent animatorComponent,
            Game.Classes.EquipSystem.EquipColorComponent equipColorComponent)
        {
            _entity = entity;
            _itemManager = itemManager;
            _equipSystem = equipSystem;
            _animatorComponent = animatorComponent;
            _equipColorComponent = equipColorComponent;
            
            _entity.GetReplicationHandler()
                .InventoryReplicationHandler += OnInventoryReplicated;

            _shieldManager = shieldManager;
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
            _entity.GetReplicationHandler()
                .InventoryReplicationHandler -= OnInventoryReplicated;
        }

        private void OnInventoryReplicated(InventoryComponentRepl obj)
        {
            // A missing ActiveItemType means the field was not sent this time, and the current
            // equipment stays.
            if (obj.ActiveItemType != null)
            {
                Game.Classes.EquipSystem.EquipAsset equipAsset;
                
                // A negative item type means empty hands; e.g. -1 equips the Hand asset and sets
                // the type to Hand.
                if (obj.ActiveItemType.Value < 0)
                {
                    _currentItemType = ItemType.Hand;
                    equipAsset = _itemManager.GetEquipmentAssetForItem(ItemType.Hand);
                    _animatorComponent.SetAttackType(equipAsset.AttackAnimation);
                    SetEquipment(equipAsset);
                    return;
                }

                // Other values are cast straight to ItemType.
                _currentItemType = (ItemType) obj.ActiveItemType.Value;
                
                // An item with no equip asset falls back to the Hand asset, while _currentItemType
                // keeps the real item, so its animation length is still used by the animator
                // component.
                equipAsset = _itemManager.GetEquipmentAssetForItem((ItemType)obj.ActiveItemType.Value) ?? _itemManager.GetEquipmentAssetForItem(ItemType.Hand);
                _animatorComponent.SetAttackType(equipAsset.AttackAnimation);
                SetEquipment(equipAsset);
            }
        }

        public ItemType GetCurrentItemType()
        {
            return _currentItemType;
        }

        public Game.Classes.EquipSystem.EquipAsset GetCurrentEquipAsset()
        {
            return _currentEquipAsset;
        }

        /// <summary>
        /// RefreshColor runs after Equip so it acts on the newly equipped visuals.
        /// </summary>
        private void SetEquipment(Game.Classes.EquipSystem.EquipAsset equipAsset)
        {
            _currentEquipAsset = equipAsset;
            _equipSystem.Equip(equipAsset);
            _equipColorComponent.RefreshColor();
        }

        /// <summary>
        /// Re-equips from stored state without refreshing colour; before any replication it passes
        /// null for the weapon.
        /// </summary>
        public void Refresh()
        {
            _equipSystem.Equip(_currentEquipAsset);
            _equipSystem.EquipShield(_currentShield);
        }

        public void EquipShield(ItemType itemType)
        {
            _currentShield = _shieldManager.GetShield(itemType);
            _equipSystem.EquipShield(_currentShield);
            _equipColorComponent.RefreshColor();
        }

        public void ClearShield()
        {
            // Clearing equips the shield registered for the Hand item type rather than removing
            // the shield entirely.
            _currentShield = _shieldManager.GetShield(ItemType.Hand);
            _equipSystem.EquipShield(_currentShield);
            _equipColorComponent.RefreshColor();
        }
    }
}
