/*
 * Builds the shop catalogue from configuration sent by the server. From construction until Dispose
 * it handles ConfigurationFile messages and ignores those not of the Shop type. A Shop message is
 * deflate-decompressed and decoded as UTF-8 JSON. Reload then rebuilds two lookups, one by item
 * type and one by category, before ShopConfigurationLoadedSignal fires. Query methods build a new
 * array on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Managers.ConnectionManager;
using Game.Managers.ShopManager.Signals;
using SimpleJSON;
using ServerDefinitions;
using Ionic.Zlib;
using Zenject;

namespace Game.Managers.ShopManager
{
    public class ShopConfiguration : IDisposable
    {
        private readonly Dictionary<string, List<ShopDef>> _ShopDefsByCategory = new Dictionary<string, List<ShopDef>>();
        private readonly ConnectionManager.ConnectionManager _connectionManager;
        private readonly Dictionary<ItemType, ShopDef> _ShopDefs = new Dictionary<ItemType, ShopDef>();
        private readonly SignalBus _signalBus;

        public ShopConfiguration(SignalBus signalBus, ConnectionManager.ConnectionManager connectionManager)
        {
            _signalBus = signalBus;
            _connectionManager = connectionManager;
            // Subscribes in the constructor because the class has no Initialize; the installer
            // creates it eagerly.
            _connectionManager.ListenMessage(MessageType.ConfigurationFile, OnConfigurationFileProvided);
        }

        public void Dispose()
        {
            _connectionManager.UnlistenMessage(MessageType.ConfigurationFile, OnConfigurationFileProvided);
        }

        private void OnConfigurationFileProvided(NetworkMessage obj)
        {
            ConfigurationFile response = obj.Content as ConfigurationFile;

            if (response.ConfigType == ConfigurationFile.Types.ConfigType.Shop)
            {
                byte[] decompressed = DeflateStream.UncompressBuffer(response.Data.ToByteArray());
                string json = System.Text.Encoding.UTF8.GetString(decompressed);
                Reload(json);
                // Fired only after Reload completes, so listeners read a full table.
                _signalBus.Fire<ShopConfigurationLoadedSignal>();
            }
        }

        public void Reload(string data)
        {
            // Both lookups are cleared so a new file replaces the catalogue rather than merging
            // into it.
            _ShopDefs.Clear();
            _ShopDefsByCategory.Clear();
            
            // Expects a top-level "shop" object whose children are item entries; the children's
            // own keys are not read.
            foreach (JSONNode node in JSON.Parse(data)["shop"].AsObject.Children)
            {
                // "ty" is matched case-insensitively to an ItemType name. An unknown name makes
                // Enum.Parse throw, ending the reload with the lookups partly filled.
                ItemType itemType = (ItemType) Enum.Parse(typeof(ItemType), node.AsObject["ty"], true);
                int price = node["price"].AsInt;
                string category = node["category"].Value;
                string header = node["header"].Value ?? "debug no header";
                string description = node["description"].Value ?? "debug no description";
                int order = node["order"].AsInt;
                int count = node["count"].AsInt;
                
                ShopDef def = new ShopDef()
                {
                    ItemType = itemType,
                    Price = price,
                    Category = category,
                    Header = header,
                    Description = description,
                    Order = order,
                    Count = count
                };

                // Add throws on a repeated item type, so each ItemType may appear once per file.
                _ShopDefs.Add(itemType, def);

                // A category's list is created the first time one of its items appears.
                if (!_ShopDefsByCategory.ContainsKey(category))
                {
                    _ShopDefsByCategory.Add(category, new List<ShopDef>());
                }
                
                _ShopDefsByCategory[category].Add(def);
            }
        }

        public ShopDef GetDefinition(ItemType itemType)
        {
            if (_ShopDefs.TryGetValue(itemType, out var def))
            {
                return def;
            }

            return null;
        }

        public ShopDef[] GetAllDefinitions()
        {
            // Dictionary value order is not defined, so callers should not rely on this order.
            return _ShopDefs.Values.ToArray();
        }

        public ShopDef[] GetByCategory(string category)
        {
            if (_ShopDefsByCategory.ContainsKey(category))
            {
                // Sorted on each call. OrderBy is stable, so items with equal Order keep their
                // file order.
                return _ShopDefsByCategory[category].OrderBy(x => x.Order).ToArray();
            }

            return new ShopDef[0];
        }

        public string[] GetCategories()
        {
            // Sorted alphabetically with the default string comparer.
            return _ShopDefsByCategory.Keys.OrderBy(x => x).ToArray();
        }

        /// <summary>
        /// Instances are shared by both lookups and by returned arrays, so editing one returned def
        /// changes what all queries see.
        /// </summary>
        public class ShopDef
        {
            public string Category;
            public string Description;
            public string Header;
            public ItemType ItemType;
            public int Order;
            public int Price;
            public int Count;
        }
    }
}
