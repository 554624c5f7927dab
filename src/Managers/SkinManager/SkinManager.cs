/*
 * Tracks which skins the server has unlocked for the player and answers which skin definitions may
 * be equipped. Initialize subscribes to UnlockSkins, LoggedOut and ClientConnected, then requests
 * the unlocked skins. Each UnlockSkins message replaces the whole set and fires
 * SkinConfigurationLoadedSignal so listeners refresh. Logging out or reconnecting empties the set.
 * Definitions come from SkinConfiguration, filtered through IsCanEquip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Managers.ConnectionManager;
using ServerDefinitions;
using Zenject;

namespace Game.Managers.SkinManager
{
    public class SkinManager : IInitializable, IDisposable
    {
        private readonly ConnectionManager.ConnectionManager _connectionManager;
        private readonly SignalBus _signalBus;
        private readonly SkinConfiguration _skinConfiguration;

        private readonly HashSet<SkinType> _unlockedSkins = new HashSet<SkinType>();

        public SkinManager(ConnectionManager.ConnectionManager connectionManager, SignalBus signalBus,
            SkinConfiguration skinConfiguration)
        {
            _connectionManager = connectionManager;
            _signalBus = signalBus;
            _skinConfiguration = skinConfiguration;
        }

        public void Dispose()
        {
            _connectionManager.UnlistenMessage(MessageType.UnlockSkins, OnUnlockSkins);
            _connectionManager.UnlistenMessage(MessageType.LoggedOut, OnLogout);
            _connectionManager.UnlistenMessage(MessageType.ClientConnected, OnConnected);
        }

        public void Initialize()
        {
            _connectionManager.ListenMessage(MessageType.UnlockSkins, OnUnlockSkins);
            _connectionManager.ListenMessage(MessageType.LoggedOut, OnLogout);
            _connectionManager.ListenMessage(MessageType.ClientConnected, OnConnected);
            // The request uses the RequestUnlockedSkins type with a RequestUnlockedItems body.
            _connectionManager.SendMessage(new NetworkMessage()
            {
                MessageType = MessageType.RequestUnlockedSkins,
                Content = new RequestUnlockedItems()
            });
        }

        private void OnConnected(NetworkMessage obj)
        {
            // Emptied on connect so skins from an earlier session are not kept while the new list
            // is pending.
            _unlockedSkins.Clear();
        }

        public SkinConfiguration.SkinDef[] GetDefinitions()
        {
            return _skinConfiguration.GetAllDefinitions();
        }

        public SkinConfiguration.SkinDef[] GetAvailableDefinitions()
        {
            // Filters the Order-sorted list, so the result stays in display order.
            return _skinConfiguration.GetAllDefinitions().Where(IsCanEquip).ToArray();
        }

        private void OnUnlockSkins(NetworkMessage obj)
        {
            // Each message replaces the set rather than adding to it.
            _unlockedSkins.Clear();
            UnlockSkins response = obj.Content as UnlockSkins;

            foreach (int skin in response.Skins)
            {
                // Integers are cast without checks; a value with no matching definition is stored
                // but never matched.
                SkinType skinType = (SkinType) skin;
                _unlockedSkins.Add(skinType);
            }

            // Reuses the configuration signal so one listener covers both kinds of change.
            _signalBus.Fire<SkinConfigurationLoadedSignal>();
        }

        private void OnLogout(NetworkMessage obj)
        {
            _unlockedSkins.Clear();
        }

        public bool IsCanEquip(SkinConfiguration.SkinDef skinDef)
        {
            // Unlocked skins are always equippable. A locked skin is equippable only when its type
            // is in the set from the server.
            return !skinDef.Locked || _unlockedSkins.Contains(skinDef.SkinType);
        }

        public bool HasDefinitions()
        {
            return _skinConfiguration.HasDefinitions();
        }

        public SkinConfiguration.SkinDef GetDefinitionByIndex(int skinIdxValue)
        {
            return _skinConfiguration.GetDefinitionByIndex(skinIdxValue);
        }
    }
}
