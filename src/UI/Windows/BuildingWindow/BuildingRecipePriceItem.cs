/*
 * One cost row showing an item icon and an "owned/required" count. The pool's Reinitialize gives
 * each spawned row its PriceItem, which sets the icon from the "Inventory" atlas and fills the
 * count. Inventory slot signals then keep the count current until the row is reused.
 */
namespace Game.UI.Windows.BuildingWindow
{
    using Game.UI.Windows.InventoryWindow;
    using Game.UI.Windows.InventoryWindow.Signals;
    using static Game.Managers.BuildingManager.BuildingConfiguration;
    using Game.Managers.SpriteAtlasManager;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;
    using Zenject;

    public class BuildingRecipePriceItem : MonoBehaviour
    {
        private Image _image;
        private InventoryModel _inventoryModel;
        private PriceItem _priceItem;
        private SignalBus _signalBus;
        private SpriteLoader _spriteLoader;
        private TextMeshProUGUI _text;

        [Inject]
        public void Construct(InventoryModel inventoryModel, SpriteLoader spriteLoader, SignalBus signalBus)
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
            if (_priceItem != null)
            {
                // Refreshes when the changed slot holds this row's item type, and also whenever
                // any slot reports a count of zero.
                if (signal.ItemType == _priceItem.ItemType || signal.Count == 0)
                {
                    UpdatePrice();
                }
            }
        }

        private void OnDestroy()
        {
            _signalBus?.TryUnsubscribe<InventorySlotChangedSignal>(OnInventorySlotChanged);
        }

        private void Reinitialize(PriceItem p1)
        {
            _priceItem = p1;
            _image.sprite = _spriteLoader.GetSpriteFromAtlas("Inventory", p1.ItemType.ToString().ToLower());
            UpdatePrice();
            // Placing the row last among its siblings makes on-screen order follow spawn order,
            // which is the order of the definition's Price.
            transform.SetAsLastSibling();
        }

        private void UpdatePrice()
        {
            int count = _inventoryModel.GetItemCount(_priceItem.ItemType);
            // For example, owning 4 of a required 10 shows "4/10". The colour switches once the
            // owned count reaches the required count.
            _text.text = string.Format("{0}/{1}", count, _priceItem.Count);
            _text.color = count >= _priceItem.Count ? new Color(0.48f, 1f, 0.52f) : new Color(1f, 0.66f, 0.61f);
        }

        public class Pool : MonoMemoryPool<PriceItem, BuildingRecipePriceItem>
        {
            /// <summary>
            /// Runs on every spawn, including reuse of a despawned row, so all per-price state is
            /// reset through the row's own Reinitialize.
            /// </summary>
            protected override void Reinitialize(PriceItem p1, BuildingRecipePriceItem item)
            {
                base.Reinitialize(p1, item);
                item.Reinitialize(p1);
            }
        }
    }
}
