/*
 * Builds the skin catalogue from server configuration, in the same way as the shop catalogue.
 * Skin-type ConfigurationFile messages are decompressed and their "skins" JSON entries are stored
 * by SkinType. SkinConfigurationLoadedSignal then fires. Lookups return one skin by type, all
 * skins sorted by Order, or a skin found by casting an integer to SkinType. The signal class
 * declared below is also fired by SkinManager when unlocks change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Managers.ConnectionManager;
using ServerDefinitions;
using Ionic.Zlib;
using SimpleJSON;
using Zenject;

namespace Game.Managers.SkinManager
{
    public class SkinConfiguration : IDisposable
    {
        private readonly ConnectionManager.ConnectionManager _connectionManager;
        private readonly SignalBus _signalBus;

        public SkinConfiguration(SignalBus signalBus, ConnectionManager.ConnectionManager connectionManager)
        {
            _signalBus = signalBus;
            _connectionManager = connectionManager;
            _connectionManager.ListenMessage(MessageType.ConfigurationFile, OnConfigurationFileProvided);
        }

        public void Dispose()
        {
            _connectionManager.UnlistenMessage(MessageType.ConfigurationFile, OnConfigurationFileProvided);
        }

        /// <summary>
        /// The only store of definitions; each reload clears and refills it.
        /// </summary>
        private readonly Dictionary<SkinType, SkinDef> _skinDefs = new Dictionary<SkinType, SkinDef>();

        private void OnConfigurationFileProvided(NetworkMessage obj)
        {
            ConfigurationFile response = obj.Content as ConfigurationFile;

            if (response.ConfigType == ConfigurationFile.Types.ConfigType.Skin)
            {
                byte[] decompressed = DeflateStream.UncompressBuffer(response.Data.ToByteArray());
                string json = System.Text.Encoding.UTF8.GetString(decompressed);
                Reload(json);
                _signalBus.Fire<SkinConfigurationLoadedSignal>();
            }
        }

        public void Reload(string data)
        {
            _skinDefs.Clear();
            
            foreach (JSONNode node in JSON.Parse(data)["skins"].AsObject.Children)
            {
                // Case-insensitive match to a SkinType name. An unknown name throws and leaves the
                // table partly filled.
                SkinType skinType = (SkinType) Enum.Parse(typeof(SkinType), node.AsObject["ty"], true);
                string spineName = node["spine_name"].Value;
                int order = node["order"].AsInt;
                // Locked skins need a server unlock before they can be equipped.
                bool locked = node["locked"].AsBool;
                
                SkinDef skindef = new SkinDef()
                {
                    SkinType = skinType,
                    Order = order,
                    SpineName = spineName,
                    Locked = locked
                };

                // A repeated skin type makes Add throw.
                _skinDefs.Add(skinType, skindef);
            }
        }

        public SkinDef GetDefinition(SkinType skinType)
        {
            if (_skinDefs.TryGetValue(skinType, out var def))
            {
                return def;
            }

            return null;
        }

        public SkinDef[] GetAllDefinitions()
        {
            // Sorted by Order on each call, so callers get display order.
            return _skinDefs.Values.OrderBy(x => x.Order).ToArray();
        }

        public bool HasDefinitions()
        {
            // Stays false until the first skin configuration has been processed.
            return _skinDefs.Count > 0;
        }

        public SkinDef GetDefinitionByIndex(int skinIdxValue)
        {
            // The integer is the enum's underlying value, not a position in the sorted list. For
            // example, 2 gives the SkinType whose value is 2, and an undefined value gives null.
            return GetDefinition((SkinType) skinIdxValue);
        }

        public class SkinDef
        {
            public bool Locked;
            public int Order;
            public string SpineName;
            public SkinType SkinType;
        }
    }

    /// <summary>
    /// Empty signal meaning the skin list or the unlocked set has changed.
    /// </summary>
    public class SkinConfigurationLoadedSignal
    {
    }
}
