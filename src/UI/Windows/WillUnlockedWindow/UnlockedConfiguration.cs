/*
 * Holds, for each player level, the buildings and craft items that level unlocks, and rebuilds
 * them whenever the server sends the unlocked configuration file. The constructor starts listening
 * on the ConnectionManager and Dispose stops it. On an Unlocked file, the payload is
 * deflate-decompressed, parsed as UTF-8 JSON into a dictionary keyed by level, and then
 * UnlockedConfigurationLoadedSignal is fired. Callers either look up one exact level or search
 * forward for the next level that unlocks something.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Game.Managers.ConnectionManager;
using ServerDefinitions;
using SimpleJSON;
using Zenject;

namespace Game.UI.Windows.WillUnlockedWindow
{
    public class UnlockedConfiguration : IDisposable
    {
        private readonly ConnectionManager _connectionManager;
        private readonly SignalBus _signalBus;
        private readonly Dictionary<int, UnlockedDef> _unlockedDefs = new Dictionary<int, UnlockedDef>();

        public UnlockedConfiguration(ConnectionManager connectionManager, SignalBus signalBus)
        {
            _connectionManager = connectionManager;
            _signalBus = signalBus;
            _connectionManager.ListenMessage(MessageType.ConfigurationFile, OnConfigurationLoaded);
        }

        public void Dispose()
        {
            _connectionManager.UnlistenMessage(MessageType.ConfigurationFile, OnConfigurationLoaded);
        }

        private void OnConfigurationLoaded(NetworkMessage obj)
        {
            var config = obj.Content as ConfigurationFile;
            // Other configuration types that arrive on the same message are ignored.
            if (config.ConfigType == ConfigurationFile.Types.ConfigType.Unlocked)
            {
                // uncompress config.Data
                byte[] decompressedData = Ionic.Zlib.DeflateStream.UncompressBuffer(config.Data.ToByteArray());
                Reload(Encoding.UTF8.GetString(decompressedData));
                _signalBus.Fire<UnlockedConfigurationLoadedSignal>();
            }
        }

        private void Reload(string data)
        {
            // Each reload replaces all definitions, so a level missing from the new file no longer
            // resolves.
            _unlockedDefs.Clear();

            JSONNode json = JSON.Parse(data);
            JSONObject unlockedData = json["unlocked"].AsObject;

            foreach(var child in unlockedData.Children)
            {
                int level = child["ty"].AsInt;
                // Names are matched to the enums without regard to case. An unknown name throws
                // from Enum.Parse when ToArray runs below, and then the loaded signal is not
                // fired.
                IEnumerable<ItemType> items = child["craft"].AsArray.Children.Select(x => (ItemType)Enum.Parse(typeof(ItemType), x, true));
                IEnumerable<EntityType> entities = child["buildings"].AsArray.Children.Select(x => (EntityType)Enum.Parse(typeof(EntityType), x, true));

                UnlockedDef unlockedDef = new UnlockedDef
                {
                    Level = level,
                    EntityTypes = entities.ToArray(),
                    ItemTypes = items.ToArray()
                };

                // Dictionary.Add throws if two entries share the same ty level.
                _unlockedDefs.Add(unlockedDef.Level, unlockedDef);
            }
        }

        public UnlockedDef GetUnlockedDefinition(int level)
        {
            if (_unlockedDefs.TryGetValue(level, out var unlockedDef))
                return unlockedDef;
            return null;
        }

        public class UnlockedDef
        {
            public EntityType[] EntityTypes;
            public ItemType[] ItemTypes;
            public int Level;
        }

        /// <summary>
        /// Checks ten levels, from level itself up to level + 9, and returns the first one with at
        /// least one building or item. For level 5, with level 7 empty and level 8 listing items,
        /// it returns (8, def); it returns null if no level from 5 to 14 qualifies.
        /// </summary>
        public Tuple<int, UnlockedDef> GetNextUnlockedDefinition(int level)
        {
            for (var i = level; i < level + 10; i++)
            {
                if (_unlockedDefs.TryGetValue(i, out var unlockedDef))
                    if (unlockedDef.EntityTypes.Length > 0 || unlockedDef.ItemTypes.Length > 0)
                        return new Tuple<int, UnlockedDef>(i, unlockedDef);
            }

            return null;
        }
    }
}
