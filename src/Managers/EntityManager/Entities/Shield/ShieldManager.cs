/*
 * Shield is a ScriptableObject asset that pairs an equip type with a sprite name. ShieldManager
 * looks up the shield asset for an item type through ItemManager. The installer binds
 * ShieldManager as a single shared instance.
 */
using Game.Classes.EquipSystem;
using Game.Managers.ItemManager;
using ServerDefinitions;
using UnityEngine;
using Zenject;

namespace Game.Managers.EntityManager.Entities.Shield
{
    [CreateAssetMenu(fileName = "Shield", menuName = "Assets/Shield")]
    public class Shield : ScriptableObject
    {
        public EquipSystem.EquipType EquipType;
        /// <summary>
        /// Held as a string name, not as a Sprite reference.
        /// </summary>
        public string Sprite;
    }

    public class ShieldManager
    {
        private readonly ItemManager.ItemManager _itemManager;

        public ShieldManager(ItemManager.ItemManager itemManager)
        {
            _itemManager = itemManager;
        }

        public Shield GetShield(ItemType itemType)
        {
            // The result is whatever ItemManager returns for the item type; no check or caching
            // happens here.
            return _itemManager.GetShieldAssetForItem(itemType);
        }
    }

    [CreateAssetMenu(fileName = "ShieldManagerInstaller", menuName = "Installers/ShieldManagerInstaller")]
    public class ShieldManagerInstaller : ScriptableObjectInstaller<ShieldManagerInstaller>
    {
        public override void InstallBindings()
        {
            // ShieldManager declares no interfaces, so in effect only the class itself is bound.
            Container.BindInterfacesAndSelfTo<ShieldManager>().AsSingle();
        }
    }
}
