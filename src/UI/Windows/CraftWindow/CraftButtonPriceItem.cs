/*
 * Shows one ingredient of a recipe as its icon and an "owned/required" count read from the
 * inventory model. The pool hands each row its price entry. After that, inventory slot signals for
 * that item type keep the count current until the object is destroyed.
 */
using static Game.Managers.BuildingManager.BuildingConfiguration;
using Game.Managers.SpriteAtlasManager;
using Game.UI.Windows.InventoryWindow;
using Game.UI.Windows.InventoryWindow.Signals;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.CraftWindow
{
    public class CraftButtonPriceItem : MonoBehaviour
    {
        public class Pool : MonoMemoryPool<PriceItem, CraftButtonPriceItem>
        {
            /// <summary>
            /// Runs on every spawn, so a reused row redraws for its new entry.
            /// </summary>
            protected override void Reinitialize(PriceItem p1, CraftButtonPriceItem item)
            {
                base.Reinitialize(p1, item);
                item.Reinitialize(p1);
            }
        }
        private Image _image;
        private InventoryModel _inventoryModel;
        private PriceItem _priceItem;
        private SignalBus _signalBus;
        private SpriteLoader _spriteLoader;
        private Text _text;

        [Inject]
        public void Construct(InventoryModel inventoryModel, SignalBus signalBus, SpriteLoader spriteLoader)
        {
            _signalBus = signalBus;
            _spriteLoader = spriteLoader;
            _inventoryModel = inventoryModel;
            _text = GetComponentInChildren<Text>();
            _image = GetComponentInChildren<Image>();
            _signalBus.Subscribe<InventorySlotChangedSignal>(OnInventorySlotChanged);
        }

        private void OnInventorySlotChanged(InventorySlotChangedSignal signal)
        {
            // Ignores slot changes for other items, and any change that comes before an entry has
            // been assigned.
            if (_priceItem != null && signal.ItemType == _priceItem.ItemType)
                UpdatePrice();
        }

        private void OnDestroy()
        {
            // The null-conditional covers a row destroyed before injection.
            _signalBus?.TryUnsubscribe<InventorySlotChangedSignal>(OnInventorySlotChanged);
        }

        private void Reinitialize(PriceItem p1)
        {
            _priceItem = p1;
            _image.sprite = _spriteLoader.GetSpriteFromAtlas("Inventory", p1.ItemType.ToString().ToLower());
            UpdatePrice();
        }

        private void UpdatePrice()
        {
            var count = _inventoryModel.GetItemCount(_priceItem.ItemType);
            // Example: owning 3 of a required 5 gives "3/5" in red, and owning 5 or more turns the
            // text white.
            _text.text = $"{count}/{_priceItem.Count}";
            _text.color = count >= _priceItem.Count ? Color.white : new Color(1, .2f, .2f);
        }
    }
}
