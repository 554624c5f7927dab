/*
 * One row of a price: an icon plus an "owned/required" text, coloured by whether the player has
 * enough. A MonoMemoryPool hands out the rows. On each spawn, the pool's Reinitialize passes in
 * the price item, which sets the icon, fills the text and moves the row to the end of its parent.
 * Coin updates refresh the text once a price item has been set.
 */
using Game.Managers.BuildingManager;
using Game.Managers.CoinsManager;
using Game.Managers.SpriteAtlasManager;
using Game.UI.Windows.InventoryWindow;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.ShopWindow
{
    public class ShopRecipePriceItem : MonoBehaviour
    {
        private CoinsManager _coinsManager;
        private Image _image;

        private InventoryModel _inventoryModel;
        private BuildingConfiguration.PriceItem _priceItem;
        private SignalBus _signalBus;

        private SpriteLoader _spriteLoader;
        private TextMeshProUGUI _text;

        [Inject]
        public void Construct(InventoryModel inventoryModel, SignalBus signalBus, SpriteLoader spriteLoader,
            CoinsManager coinsManager)
        {
            _coinsManager = coinsManager;
            _signalBus = signalBus;
            _spriteLoader = spriteLoader;
            _inventoryModel = inventoryModel;
            _text = GetComponentInChildren<TextMeshProUGUI>();
            _image = GetComponentInChildren<Image>();
            _signalBus.Subscribe<CoinsUpdatedSignal>(OnCoinsChanged);
        }

        private void OnCoinsChanged(CoinsUpdatedSignal signal)
        {
            // Before the first spawn there is no price item, so the refresh is skipped.
            if (_priceItem != null) UpdatePrice();
        }

        private void OnDestroy()
        {
            _signalBus?.TryUnsubscribe<CoinsUpdatedSignal>(OnCoinsChanged);
        }

        private void Reinitialize(BuildingConfiguration.PriceItem p1)
        {
            _priceItem = p1;
            _image.sprite = _spriteLoader.GetSpriteFromAtlas("Inventory", p1.ItemType.ToString().ToLower());
            UpdatePrice();
            transform.SetAsLastSibling();
        }

        private void UpdatePrice()
        {
            int current;
            // Coins are read from CoinsManager; any other item type is counted in the inventory.
            if (_priceItem.ItemType == ServerDefinitions.ItemType.Coin)
                current = _coinsManager.GetCoins();
            else
                current = _inventoryModel.GetItemCount(_priceItem.ItemType);
            _text.text = string.Format("{0}/{1}", current, _priceItem.Count);
            // Green when enough is owned, reddish otherwise. For example, 30 coins against a price
            // of 50 shows "30/50" in the reddish colour, while 50 against 50 shows green.
            _text.color = current >= _priceItem.Count
                ? new Color(0.48f, 1f, 0.52f)
                : new Color(1f, 0.66f, 0.61f);
        }

        public class Pool : MonoMemoryPool<BuildingConfiguration.PriceItem, ShopRecipePriceItem>
        {
            protected override void Reinitialize(BuildingConfiguration.PriceItem p1, ShopRecipePriceItem item)
            {
                // The base pool setup runs first, then the row's own setup with the new price
                // item.
                base.Reinitialize(p1, item);
                item.Reinitialize(p1);
            }
        }
    }
}
