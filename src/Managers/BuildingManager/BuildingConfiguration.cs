/*
 * Holds the building definitions parsed from a server-sent build configuration and serves them by
 * entity type, by category, or all at once. The constructor registers for configuration-file
 * messages. A Build-type file is deflate-decompressed, decoded as UTF-8 JSON and parsed by Reload
 * into two lookup dictionaries. BuildingConfigurationLoadedSignal is then fired so listeners read
 * the new definitions. Both dictionaries are rebuilt from empty on each reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Game.Managers.ConnectionManager;
using Game.UI.Windows.BuildingWindow.Signals;
using ServerDefinitions;
using SimpleJSON;
using Zenject;

namespace Game.Managers.BuildingManager
{
    public class BuildingConfiguration : IDisposable
    {
        public class PriceItem
        {
            public int Count;
            public ItemType ItemType;
        }

        /// <summary>
        /// Drives cursor snapping: Tile centres the building on a grid cell, SubTile snaps it to
        /// grid lines, and Free applies no snapping.
        /// </summary>
        public enum BuildMode
        {
            Tile,
            SubTile,
            Free
        }
        public class BuildingDef
        {
            public BuildMode BuildMode;
            public string Category;
            public string Description;
            public EntityType EntityType;
            public string Header;
            public int Level;
            /// <summary>
            /// Maximum count, compared against the entity's child count. A building is available
            /// only while that count is strictly below this value.
            /// </summary>
            public int Limit;
            public bool Locked;
            public int Order;
            public PriceItem[] Price;
            public bool RequireAuth;
            /// <summary>
            /// An empty array means there is no zone requirement; otherwise the zone sensor must
            /// accept these tags.
            /// </summary>
            public Tag[] RequireZoneTags;
        }

        private readonly ConnectionManager.ConnectionManager _connectionManager;
        private readonly Dictionary<EntityType, BuildingDef> _buildingDefs = new Dictionary<EntityType, BuildingDef>();
        /// <summary>
        /// Groups the same definition objects held in _buildingDefs by category, in file order.
        /// Sorting by Order happens on read.
        /// </summary>
        private readonly Dictionary<string, List<BuildingDef>> _buildingDefsByCategory = new Dictionary<string, List<BuildingDef>>();
        private readonly SignalBus _signalBus;

        public BuildingConfiguration(SignalBus signalBus, ConnectionManager.ConnectionManager connectionManager)
        {
            _signalBus = signalBus;
            _connectionManager = connectionManager;
            _connectionManager.ListenMessage(MessageType.ConfigurationFile, OnConfigurationFileProvided);
        }

        public void Dispose()
        {
            _connectionManager.UnlistenMessage(MessageType.ConfigurationFile, OnConfigurationFileProvided);
        }

        private void OnConfigurationFileProvided(NetworkMessage obj)
        {
            ConfigurationFile file = obj.Content as ConfigurationFile;
            // Other configuration types arrive on the same message type and are ignored here.
            if (file.ConfigType != ConfigurationFile.Types.ConfigType.Build)
                return;
            byte[] decompressedBytes = Ionic.Zlib.DeflateStream.UncompressBuffer(file.Data.ToByteArray());
            string json = Encoding.UTF8.GetString(decompressedBytes);
            Reload(json);
            // Fired after Reload returns, so handlers that read GetAllDefinitions see the new
            // data. If parsing throws, the signal is not fired.
            _signalBus.Fire<BuildingConfigurationLoadedSignal>();
        }

        public void Reload(string data)
        {
            // If an entry fails to parse, the exception leaves the dictionaries holding only the
            // entries before it.
            _buildingDefs.Clear();
            _buildingDefsByCategory.Clear();
            JSONNode jsonNode = JSON.Parse(data);
            IEnumerable<JSONNode> buildingsJson = jsonNode["build"].AsObject.Children;
            foreach (JSONNode jObject in buildingsJson)
            {
                // Enum names match case-insensitively, and an unknown name throws
                // ArgumentException.
                EntityType entityType = (EntityType) Enum.Parse(typeof(EntityType), jObject.AsObject["ty"], true);
                // Select is lazy; the price items are built when ToArray runs in the initializer
                // below.
                IEnumerable<PriceItem> prices = jObject.AsObject["price"].AsArray.Children.Select(
                    x => new PriceItem()
                    {
                        Count = x.AsObject["count"].AsInt,
                        ItemType = (ItemType) Enum.Parse(typeof(ItemType), x.AsObject["item"].Value, true)
                    });
                int limit = jObject["limit"].AsInt;
                string category = jObject["category"].Value;
                // The fallback text applies only when Value returns null.
                string header = jObject["header"].Value ?? "debug no header";
                string description = jObject["description"].Value ?? "debug no description";
                int level = jObject["level"].AsInt;
                int order = jObject["order"].AsInt;
                bool auth = jObject["require_auth"].AsBool;
                bool locked = jObject["locked"].AsBool;
                IEnumerable<Tag> requireZone = jObject["require_zone_tags"].AsArray.Children.Select(x =>
                {
                    return (Tag) Enum.Parse(typeof(Tag), x.Value, true);
                });
                BuildMode buildMode = (BuildMode)Enum.Parse(typeof(BuildMode), jObject["build_mode"].Value, true);
                BuildingDef def = new BuildingDef()
                {
                    EntityType = entityType,
                    Limit = limit,
                    Price = prices.ToArray(),
                    Category = category,
                    Level = level,
                    Header = header,
                    Description = description,
                    Order = order,
                    BuildMode = buildMode,
                    RequireAuth = auth,
                    Locked = locked,
                    RequireZoneTags = requireZone.ToArray()
                };
                // Add throws ArgumentException if two entries name the same entity type.
                _buildingDefs.Add(entityType, def);
                if (!_buildingDefsByCategory.ContainsKey(category))
                    _buildingDefsByCategory.Add(category, new List<BuildingDef>());
                _buildingDefsByCategory[category].Add(def);
            }

        }
        public BuildingDef GetBuildingDefinition(EntityType entityType)
        {
            if (_buildingDefs.TryGetValue(entityType, out BuildingDef def))
                return def;
            return null;
        }

        /// <summary>
        /// Returns a new array on each call, in dictionary enumeration order.
        /// </summary>
        public BuildingDef[] GetAllDefinitions()
        {
            return _buildingDefs.Values.ToArray();
        }

        /// <summary>
        /// Sorts by Order on every call. OrderBy is stable, so entries with equal Order keep their
        /// file order. An unknown category gives an empty array, not null.
        /// </summary>
        public BuildingDef[] GetByCategory(string category)
        {
            if (_buildingDefsByCategory.ContainsKey(category))
                return _buildingDefsByCategory[category].OrderBy(x => x.Order).ToArray();
            return new BuildingDef[] { };
        }

        /// <summary>
        /// Sorted with the default string comparer.
        /// </summary>
        public string[] GetCategories()
        {
            return _buildingDefsByCategory.Keys.OrderBy(x => x).ToArray();
        }
    }
}
