/*
 * Tracks, for each shop item, whether the current coin balance covers its price, keyed by
 * ItemType. The table is rebuilt from ShopConfiguration whenever ShopConfigurationLoadedSignal
 * arrives. It is re-checked on each CoinsUpdatedSignal, and ShopAviabilityChangedSignal is fired
 * only for items whose affordability flipped. Subscriptions are made in Initialize and removed in
 * Dispose.
 */
using System;
using System.Collections.Generic;
using Game.Managers.CoinsManager;
using ServerDefinitions;
using Game.Managers.ShopManager.Signals;
using Zenject;

namespace Game.Managers.ShopManager
{
    public class ShopAviabilityHandler : IInitializable, IDisposable
    {
        private readonly CoinsManager.CoinsManager _coinsManager;
        private readonly ShopConfiguration _configuration;
        private readonly SignalBus _signalBus;
        private readonly Dictionary<ItemType, bool> _aviability = new Dictionary<ItemType, bool>();
        /// <summary>
        /// Starts empty, so coin updates before a configuration arrives check nothing.
        /// </summary>
        private ShopConfiguration.ShopDef[] _allDefinitions = new ShopConfiguration.ShopDef[0];

        public ShopAviabilityHandler(ShopConfiguration configuration, SignalBus signalBus, CoinsManager.CoinsManager coinsManager)
        {
            _configuration = configuration;
            _signalBus = signalBus;
            _coinsManager = coinsManager;
        }

        public void Dispose()
        {
            _signalBus.Unsubscribe<CoinsUpdatedSignal>(OnCoinsUpdated);
            _signalBus.Unsubscribe<ShopConfigurationLoadedSignal>(OnConfigurationLoaded);
        }

        public void Initialize()
        {
            foreach (ShopConfiguration.ShopDef shopDef in _allDefinitions)
                _aviability.Add(shopDef.ItemType, _coinsManager.GetCoins() >= shopDef.Price);

            _signalBus.Subscribe<CoinsUpdatedSignal>(OnCoinsUpdated);
            _signalBus.Subscribe<ShopConfigurationLoadedSignal>(OnConfigurationLoaded);
        }

        private void OnConfigurationLoaded()
        {
            // Clearing first is required because Add throws on a key that already exists. A
            // rebuild fires no change signals.
            _aviability.Clear();
            _allDefinitions = _configuration.GetAllDefinitions();
            foreach (ShopConfiguration.ShopDef shopDef in _allDefinitions)
                _aviability.Add(shopDef.ItemType, _coinsManager.GetCoins() >= shopDef.Price);
        }
        
        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for an item absent from the loaded
        /// configuration.
        /// </summary>
        public bool IsAviable(ItemType itemType)
        {
            return _aviability[itemType];
        }

        private void OnCoinsUpdated(CoinsUpdatedSignal signal)
        {
            foreach (ShopConfiguration.ShopDef shopDef in _allDefinitions)
                UpdateAviability(shopDef);
        }

        /// <summary>
        /// With price 50, coins going from 40 to 60 flip the flag to true and fire the signal;
        /// going from 60 to 70 fires nothing. A force of true fires even without a change, but
        /// OnCoinsUpdated never passes it.
        /// </summary>
        private void UpdateAviability(ShopConfiguration.ShopDef def, bool force = false)
        {
            bool value = _coinsManager.GetCoins() >= def.Price;
            if (value != _aviability[def.ItemType] || force)
            {
                _aviability[def.ItemType] = value;
                _signalBus.Fire(new ShopAviabilityChangedSignal()
                {
                    Aviable = value,
                    ItemType = def.ItemType
                });
            }
        }
    }
}
