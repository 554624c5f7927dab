/*
 * Builds item definitions and runtime visual assets from the server's ITEMS configuration. The
 * constructor loads an empty item list, so Hand's assets exist before any message arrives, then
 * listens for ConfigurationFile messages. An items file is inflated, parsed as JSON and used to
 * rebuild all three dictionaries, after which ItemConfigurationLoadedSignal fires. Lookups do not
 * throw for an unknown type: definitions fall back to one shared default, and assets to null.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Game.Classes.EquipSystem;
using Game.Managers.ItemManager.Bus;
using Ionic.Zlib;
using ServerDefinitions;
using SimpleJSON;
using UnityEngine;
using Zenject;
using ShieldAsset = Game.Managers.EntityManager.Entities.Shield.Shield;

namespace Game.Managers.ItemManager
{
    /// <summary>
    /// Item data from the server's ITEMS configuration file: durability, action, animation and the
    /// equipment and shield visuals. Hand always has an equipment asset and an empty shield.
    /// </summary>
    public class ItemManager : IDisposable
    {
        /// <summary>
        /// The same instance is returned for every unknown item, so a change a caller makes to it
        /// is seen by all of them.
        /// </summary>
        private readonly ItemDefinition _defaultDefinition = new ItemDefinition();
        private readonly Dictionary<ItemType, ItemDefinition> _definitions = new Dictionary<ItemType, ItemDefinition>();
        private readonly Dictionary<ItemType, EquipAsset> _equipAssets = new Dictionary<ItemType, EquipAsset>();
        private readonly Dictionary<ItemType, ShieldAsset> _shields = new Dictionary<ItemType, ShieldAsset>();

        private readonly ConnectionManager.ConnectionManager _connectionManager;
        private readonly SignalBus _signalBus;

        public ItemManager(ConnectionManager.ConnectionManager connectionManager, SignalBus signalBus)
        {
            _connectionManager = connectionManager;
            _signalBus = signalBus;
            // The empty items object takes the same path as a server file, leaving only Hand's
            // equipment asset and empty shield.
            Reload("{\"items\":{}}");
            _connectionManager.ListenMessage(MessageType.ConfigurationFile, OnConfigurationFileProvided);
        }

        public void Dispose()
        {
            _connectionManager.UnlistenMessage(MessageType.ConfigurationFile, OnConfigurationFileProvided);
        }

        private void OnConfigurationFileProvided(NetworkMessage obj)
        {
            // Only the items configuration is handled; other configuration types that arrive with
            // this message type are ignored.
            var message = obj.Content as ConfigurationFile;
            if (message.ConfigType == ConfigurationFile.Types.ConfigType.Items)
            {
                // The data is deflate-compressed; the inflated UTF-8 text is the JSON that Reload
                // reads. The signal fires only after every dictionary has been rebuilt.
                Reload(Encoding.UTF8.GetString(DeflateStream.UncompressBuffer(message.Data.ToByteArray())));
                _signalBus.Fire<ItemConfigurationLoadedSignal>();
            }
        }

        /// <summary>
        /// Replaces all definitions; item and action names are matched case-insensitively, and an
        /// unknown action counts as None.
        /// </summary>
        private void Reload(string data)
        {
            // Clearing first means an item missing from the new file loses its definition and
            // assets rather than keeping the old ones.
            _definitions.Clear();
            _equipAssets.Clear();
            _shields.Clear();
            // Hand is set before the loop, so an entry with ty hand and an equip or shield key
            // replaces these. The empty shield sprite makes EquipSystem clear the shield slot.
            _equipAssets[ItemType.Hand] = CreateEquipAsset("hand", 0);
            _shields[ItemType.Hand] = CreateShield("");

            foreach (var child in JSON.Parse(data)["items"].AsObject.Children)
            {
                // Enum.Parse throws on an unknown ty name, which ends the reload with only the
                // entries read so far in place, and the loaded signal is not fired.
                var type = ParseItemType(child["ty"]);
                // A missing or unrecognised action leaves actionType at None, the enum's zero
                // value. Case is ignored, so "rangedweapon" gives RangedWeapon.
                Enum.TryParse(child["action"].Value, true, out ItemActionType actionType);
                var definition = new ItemDefinition
                {
                    Durability = child["durability"].AsInt,
                    ItemActionType = actionType,
                    Dodge = child["dodge"].AsFloat,
                };
                // Absent keys keep the class defaults: BulletItemType is the enum's zero value and
                // AnimationLength is 0.5. Missing durability and dodge read as 0.
                if (child.HasKey("bullet"))
                    definition.BulletItemType = ParseItemType(child["bullet"]);
                if (child.HasKey("animation_length"))
                    definition.AnimationLength = child["animation_length"].AsFloat;
                // A later entry with the same ty overwrites an earlier one.
                _definitions[type] = definition;

                // A missing attack_animation reads as 0.
                if (child.HasKey("equip"))
                    _equipAssets[type] = CreateEquipAsset(child["equip"].Value, child["attack_animation"].AsInt);
                if (child.HasKey("shield"))
                    _shields[type] = CreateShield(child["shield"].Value);
            }
        }

        public int GetDurability(ItemType itemType)
        {
            return GetDefinition(itemType).Durability;
        }

        /// <summary>
        /// Never null: an unknown item gets a default definition.
        /// </summary>
        public ItemDefinition GetDefinition(ItemType itemType)
        {
            return _definitions.TryGetValue(itemType, out var definition) ? definition : _defaultDefinition;
        }

        /// <summary>
        /// Null when the item has no equipment visual; callers fall back to Hand.
        /// </summary>
        public EquipAsset GetEquipmentAssetForItem(ItemType itemType)
        {
            return _equipAssets.TryGetValue(itemType, out var asset) ? asset : null;
        }

        public ShieldAsset GetShieldAssetForItem(ItemType itemType)
        {
            // Null for items without a shield key, except Hand, which always has its empty shield.
            return _shields.TryGetValue(itemType, out var shield) ? shield : null;
        }

        private static ItemType ParseItemType(string name)
        {
            // Case-insensitive; a name that is not an ItemType member throws ArgumentException.
            return (ItemType)Enum.Parse(typeof(ItemType), name, true);
        }

        private static EquipAsset CreateEquipAsset(string sprite, int attackAnimation)
        {
            var asset = ScriptableObject.CreateInstance<EquipAsset>();
            // The sprite string is also the object's name, so the asset shows as its attachment
            // name; these instances exist only at runtime.
            asset.name = asset.Sprite = sprite;
            asset.AttackAnimation = attackAnimation;
            return asset;
        }

        private static ShieldAsset CreateShield(string sprite)
        {
            var shield = ScriptableObject.CreateInstance<ShieldAsset>();
            shield.name = shield.Sprite = sprite;
            return shield;
        }

        public enum ItemActionType
        {
            None,
            RangedWeapon,
            TripleBulletWeapon,
        }

        /// <summary>
        /// GetDefinition returns the stored instance itself, so a caller's change to it lasts until
        /// the next reload.
        /// </summary>
        public class ItemDefinition
        {
            public int Durability;
            public ItemActionType ItemActionType;
            public ItemType BulletItemType;
            public float AnimationLength = 0.5f;
            public float Dodge;
        }
    }
}
