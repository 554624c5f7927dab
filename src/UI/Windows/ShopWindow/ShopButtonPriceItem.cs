/*
 * Draws one price row: an item icon and an owned/required count that turns red when the player
 * holds too little. The pool hands it a PriceItem through Reinitialize. After that, coin updates
 * and inventory slot changes for that item type make it recount, reading coins from CoinsManager
 * and all other item types from InventoryModel.
 */
using static Game.Managers.BuildingManager.BuildingConfiguration;
using Game.Managers.CoinsManager;
using Game.Managers.SpriteAtlasManager;
using Game.UI.Windows.InventoryWindow;
using Game.UI.Windows.InventoryWindow.Signals;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Text = UnityEngine.UI.Text;

namespace Game.UI.Windows.ShopWindow
{
    public class ShopButtonPriceItem : MonoBehaviour
    {
        private CoinsManager _coinsManager;
        private Image _image;
        private InventoryModel _inventoryModel;
        private PriceItem _priceItem;
        private SignalBus _signalBus;
        private SpriteLoader _spriteLoader;
        private Text _text;


        [Inject]
        public void Construct(InventoryModel inventoryModel, SignalBus signalBus, SpriteLoader spriteLoader,
            CoinsManager coinsManager)
        {
            _coinsManager = coinsManager;
            _signalBus = signalBus;
            _spriteLoader = spriteLoader;
            _inventoryModel = inventoryModel;
            _text = GetComponentInChildren<Text>();
            _image = GetComponentInChildren<Image>();
            // Both subscriptions last for the object's whole lifetime, across pool reuse, and are
            // dropped in OnDestroy.
            _signalBus.Subscribe<InventorySlotChangedSignal>(OnInventorySlotChanged);
            _signalBus.Subscribe<CoinsUpdatedSignal>(OnCoinsChanged);
        }

        private void OnCoinsChanged(CoinsUpdatedSignal signal)
        {
            // Coin updates refresh every assigned row, whatever its item type; the null check
            // skips a row that was never spawned.
            if (_priceItem != null) UpdatePrice();
        }

        private void OnInventorySlotChanged(InventorySlotChangedSignal signal)
        {
            if (_priceItem != null && signal.ItemType == _priceItem.ItemType)
            {
                UpdatePrice();
            }
        }

        private void OnDestroy()
        {
            _signalBus?.TryUnsubscribe<InventorySlotChangedSignal>(OnInventorySlotChanged);
            _signalBus?.TryUnsubscribe<CoinsUpdatedSignal>(OnCoinsChanged);
        }


        private void Reinitialize(PriceItem p1)
        {
            _priceItem = p1;
            _image.sprite = _spriteLoader.GetSpriteFromAtlas("Inventory", p1.ItemType.ToString().ToLower());
            UpdatePrice();
        }

        private void UpdatePrice()
        {
            int itemCount = _priceItem.ItemType == ServerDefinitions.ItemType.Coin ? _coinsManager.GetCoins() : _inventoryModel.GetItemCount(_priceItem.ItemType);
            // With 30 coins against a price of 50 the text reads 30/50 in red; at exactly 50 it
            // turns white, because the test is >=.
            _text.text = string.Format("{0}/{1}", itemCount, _priceItem.Count);
            _text.color = itemCount >= _priceItem.Count ? Color.white : new Color(1f, 0.2f, 0.2f);
        }

        #region Nested type: Pool

        public class Pool : MonoMemoryPool<PriceItem, ShopButtonPriceItem>
        {
            protected override void Reinitialize(PriceItem p1, ShopButtonPriceItem item)
            {
                base.Reinitialize(p1, item);
                // Spawn passes the PriceItem here so the reused row shows the new icon and count
                // at once.
                item.Reinitialize(p1);
            }
        }

        #endregion
    }
}
