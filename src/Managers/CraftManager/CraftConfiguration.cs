/*
 * Holds the craft recipe definitions the server sends as a ConfigurationFile of type Craft. The
 * payload is deflate-decompressed, decoded as UTF-8 and parsed as JSON, and each child of the
 * top-level "craft" object becomes one CraftDef. Definitions are indexed by item type and by
 * category, then a CraftConfigurationLoadedSignal tells dependents to rebuild from them. Every
 * reload replaces the previous contents completely. The message listener is registered in the
 * constructor and removed in Dispose. Other ConfigurationFile types are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Game.Managers.BuildingManager;
using Game.Managers.CraftManager.Signals;
using Game.Managers.ConnectionManager;
using Ionic.Zlib;
using SimpleJSON;
using Zenject;

namespace Game.Managers.CraftManager
{
    public class CraftConfiguration : IDisposable
    {
        /// <summary>
        /// One definition per item type; a duplicate type in the JSON makes Add throw partway
        /// through Reload.
        /// </summary>
        private readonly Dictionary<ServerDefinitions.ItemType, CraftDef>             _craftDefs = new Dictionary<ServerDefinitions.ItemType, CraftDef>();
        /// <summary>
        /// Lists keep JSON order; GetByCategory sorts them by Order on each call.
        /// </summary>
        private readonly Dictionary<string, List<CraftDef>>                           _craftDefsByCategory = new Dictionary<string, List<CraftDef>>();

        private readonly ConnectionManager.ConnectionManager _connectionManager;
        private readonly SignalBus                          _signalBus;

        public CraftConfiguration(SignalBus signalBus, ConnectionManager.ConnectionManager connectionManager)
        {
            _signalBus         = signalBus;
            _connectionManager = connectionManager;
            // Registered at construction, so the listener exists from the moment the container
            // creates this object.
            _connectionManager.ListenMessage(ServerDefinitions.MessageType.ConfigurationFile, OnConfigurationFileProvided);
        }

        public void Dispose()
        {
            _connectionManager.UnlistenMessage(ServerDefinitions.MessageType.ConfigurationFile, OnConfigurationFileProvided);
        }

        private void OnConfigurationFileProvided(ServerDefinitions.NetworkMessage obj)
        {
            // A content that is not a ConfigurationFile becomes null here, and the dereference on
            // the next line throws NullReferenceException. ConnectionManager's dispatch swallows
            // that exception.
            var message = obj.Content as ConfigurationFile;
            if (message.ConfigType == ConfigurationFile.Types.ConfigType.Craft)
            {
                // Ionic.Zlib's DeflateStream.UncompressBuffer expects raw deflate data and returns
                // the uncompressed bytes.
                var uncompressedData = DeflateStream.UncompressBuffer(message.Data.ToByteArray());
                var data = Encoding.UTF8.GetString(uncompressedData);
                
                Reload(data);
                // Fired only after Reload returns; a parse failure throws out of the handler, and
                // the signal is not sent.
                _signalBus.Fire<CraftConfigurationLoadedSignal>();
            }
        }

        /// <summary>
        /// Both indexes are cleared first, so a failure partway through leaves them empty or partly
        /// filled. Each recipe's JSON gives its type under "ty" and a "price" array of {count,
        /// item} entries. It also gives category, header, description, level, order and locked.
        /// </summary>
        public void Reload(string data)
        {
            _craftDefs.Clear();
            _craftDefsByCategory.Clear();
            
            var json      = JSON.Parse(data);

            var craft = json["craft"];
            var children = craft.AsObject.Children;
            foreach (var child in children)
            {
                // Enum.Parse is case-insensitive here, and an unknown name throws
                // ArgumentException.
                var type        = (ServerDefinitions.ItemType)Enum.Parse(typeof(ServerDefinitions.ItemType), child["ty"], true);
                // Select is lazy, so each price entry is parsed when ToArray runs inside the
                // CraftDef initializer; bad item names surface there.
                var priceItems = child["price"].AsArray.Children.Select(x => new BuildingConfiguration.PriceItem
                                                                              {
                                                                                  Count = x["count"].AsInt,
                                                                                  ItemType =
                                                                                      (ServerDefinitions.ItemType)
                                                                                          Enum.Parse(typeof(ServerDefinitions.ItemType),
                                                                                                     x["item"].Value,
                                                                                                     true),
                                                                              });
                var limit  = child["limit"].AsInt;
                var category    = child["category"].Value;
                var header      = child["header"].Value ?? "debug no header";
                var description = child["description"].Value ?? "debug no description";
                var level       = child["level"].AsInt;
                var order       = child["order"].AsInt;
                var locked      = child["locked"].AsBool;

                var craftDef = new CraftDef
                               {
                                   ItemType    = type,
                                   Price       = priceItems.ToArray(),
                                   Category    = category,
                                   Level       = level,
                                   Header      = header,
                                   Description = description,
                                   Order       = order,
                                   Locked      = locked,
                               };

                _craftDefs.Add(type, craftDef);

                if (!_craftDefsByCategory.ContainsKey(category))
                    _craftDefsByCategory.Add(category, new List<CraftDef>());

                _craftDefsByCategory[category].Add(craftDef);
            }
        }

        /// <summary>
        /// Returns null for types without a recipe; callers such as the availability handler check
        /// for it.
        /// </summary>
        public CraftDef GetDefinition(ServerDefinitions.ItemType itemType)
        {
            if (_craftDefs.TryGetValue(itemType, out var def))
                return def;

            return null;
        }

        /// <summary>
        /// Builds a new array on every call, in the dictionary's value order.
        /// </summary>
        public CraftDef[] GetAllDefinitions()
        {
            return _craftDefs.Values.ToArray();
        }

        /// <summary>
        /// Returns a newly sorted array on each call. OrderBy is stable, so equal Order values keep
        /// JSON order, and an unknown category yields an empty array.
        /// </summary>
        public CraftDef[] GetByCategory(string category)
        {
            if (_craftDefsByCategory.ContainsKey(category))
                return _craftDefsByCategory[category].OrderBy(x => x.Order).ToArray();

            return new CraftDef[0];
        }

        public string[] GetCategories()
        {
            // Sorted with the default string comparer, in the current culture.
            return _craftDefsByCategory.Keys.OrderBy(x => x).ToArray();
        }

        /// <summary>
        /// One recipe. Level is the minimum player level, and Price is checked against the
        /// inventory through HasPrice. Locked recipes also need a server unlock before they become
        /// available.
        /// </summary>
        public class CraftDef
        {
            public string                             Category;
            public string                             Description;
            public string                             Header;
            public ServerDefinitions.ItemType         ItemType;
            public int                                Level;
            public bool                               Locked;
            public int                                Order;
            public BuildingConfiguration.PriceItem[] Price;
        }
    }
}
