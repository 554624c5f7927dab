/*
 * Shows one ingredient line as the amount owned against the amount needed. A Zenject
 * MonoMemoryPool binds each instance to a price entry on spawn, through the Pool's Reinitialize
 * hook. The item listens for InventorySlotChangedSignal and refreshes its text and color when its
 * item type changes or a slot reports a count of 0. Subscriptions are made once at injection and
 * persist across pool reuse.
 */
using Game.Managers.BuildingManager;
using Game.Managers.SpriteAtlasManager;
using Game.UI.Windows.InventoryWindow;
using Game.UI.Windows.InventoryWindow.Signals;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.CraftWindow
{
    public class CraftRecipePriceItem : MonoBehaviour
    {
        private Image _image;
        private InventoryModel _inventoryModel;
        /// <summary>
        /// The price entry currently bound by the pool. It stays null until the first spawn, and
        /// the signal handler checks for that.
        /// </summary>
        private BuildingConfiguration.PriceItem _priceItem;
        private SignalBus _signalBus;
        private SpriteLoader _spriteLoader;
        private TextMeshProUGUI _text;

        [Inject]
        public void Construct(InventoryModel inventoryModel, SignalBus signalBus, SpriteLoader spriteLoader)
        {
            _signalBus = signalBus;
            _spriteLoader = spriteLoader;
            _inventoryModel = inventoryModel;
            _text = GetComponentInChildren<TextMeshProUGUI>();
            _image = GetComponentInChildren<Image>();
            _signalBus.Subscribe<InventorySlotChangedSignal>(OnInventorySlotChanged);
        }

        private void OnInventorySlotChanged(InventorySlotChangedSignal signal)
        {
            // Ignores inventory changes before the first spawn, when there is no entry to show.
            if (_priceItem != null)
                if (signal.ItemType == _priceItem.ItemType || signal.Count == 0)
                    UpdatePrice();
        }

        private void OnDestroy()
        {
            _signalBus?.TryUnsubscribe<InventorySlotChangedSignal>(OnInventorySlotChanged);
        }

        private void Reinitialize(BuildingConfiguration.PriceItem p1)
        {
            _priceItem = p1;
            // The icon uses the lowercased item type name in the "Inventory" atlas.
            _image.sprite = _spriteLoader.GetSpriteFromAtlas("Inventory", p1.ItemType.ToString().ToLower());
            UpdatePrice();
            // Moving to the last sibling keeps the display order equal to the spawn order, even
            // for reused pooled objects.
            transform.SetAsLastSibling();
        }

        private void UpdatePrice()
        {
            var count = _inventoryModel.GetItemCount(_priceItem.ItemType);
            // Formats the line as owned/needed. For example, 4 owned against a price of 6 reads
            // "4/6".
            _text.text = string.Format("{0}/{1}", count, _priceItem.Count);
            // Uses the first color when the owned count meets or exceeds the price, and the second
            // otherwise, so 4/6 gets the second color and 6/6 the first.
            _text.color = count >= _priceItem.Count ? new Color(0.48f, 1f, 0.52f) : new Color(1f, 0.66f, 0.61f);
        }

        public class Pool : MonoMemoryPool<BuildingConfiguration.PriceItem, CraftRecipePriceItem>
        {
            protected override void Reinitialize(BuildingConfiguration.PriceItem p1, CraftRecipePriceItem item)
            {
                // Calls the base first so the pool's own handling runs, then binds the new price
                // entry to the item.
                base.Reinitialize(p1, item);
                item.Reinitialize(p1);
            }
        }
    }
}
