/*
 * Shows the selected shop item's price as pooled price rows. On each selection, the rows in use go
 * back to the pool and a single coin row is spawned with the item's price. Prices here are
 * therefore shown only in coins.
 */
using System.Collections.Generic;
using Game.Managers.BuildingManager;
using Game.Managers.CoinsManager;
using Game.Managers.SpriteAtlasManager;
using Game.UI.Windows.InventoryWindow;
using Game.UI.Windows.ShopWindow.Signals;
using ServerDefinitions;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.ShopWindow
{
    public class ShopRecipePrice : MonoBehaviour
    {
        private readonly List<ShopRecipePriceItem> _currentItems = new List<ShopRecipePriceItem>();
        private ShopItemSelectedSignal _ShopItemSelectedSignal;
        private ShopRecipePriceItem.Pool _priceItemPool;
        private SignalBus _signalBus;

        [Inject]
        public void Construct(ShopRecipePriceItem.Pool priceItemPool, SignalBus signalBus)
        {
            _signalBus = signalBus;
            _priceItemPool = priceItemPool;
            _signalBus.Subscribe<ShopItemSelectedSignal>(DefChanged);
        }

        private void DefChanged(ShopItemSelectedSignal signal)
        {
            Clear();
            // With ItemType.Coin, the spawned row reads the player's coin total instead of an
            // inventory count.
            _currentItems.Add(_priceItemPool.Spawn(new BuildingConfiguration.PriceItem
                {Count = signal.ShopDef.Price, ItemType = ItemType.Coin}));
            // Makes the RectTransform recalculate right away after the rows change.
            GetComponent<RectTransform>().ForceUpdateRectTransforms();
        }

        private void Clear()
        {
            foreach (var item in _currentItems) _priceItemPool.Despawn(item);
            _currentItems.Clear();
        }

        private void OnDestroy()
        {
            _signalBus.Unsubscribe<ShopItemSelectedSignal>(DefChanged);
        }
    }
}
