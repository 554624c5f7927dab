/*
 * Shows the item carried on the cursor and keeps it under the first touch point. It starts hidden
 * and is shown or hidden whenever InventoryCursorChangedSignal reports a count above zero or not.
 */
using Game.Managers.ItemManager;
using Game.UI.Windows.InventoryWindow.Signals;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.InventoryWindow.Views
{
    internal class InventoryCursorView : MonoBehaviour
    {
        private ItemManager _itemManager;
        private SignalBus _signalBus;
        public InventorySlotView SlotView;

        [Inject]
        public void Construct(SignalBus signalBus, ItemManager itemManager)
        {
            _signalBus = signalBus;
            _itemManager = itemManager;
            _signalBus.Subscribe<InventoryCursorChangedSignal>(OnCursorChanged);
            // Hiding the object here stops LateUpdate from running until the cursor holds an item.
            gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            _signalBus?.TryUnsubscribe<InventoryCursorChangedSignal>(OnCursorChanged);
        }

        private void OnCursorChanged(InventoryCursorChangedSignal signal)
        {
            if (signal.Count > 0)
            {
                gameObject.SetActive(true);
                SlotView.Set(signal.Count, signal.ItemType, signal.Durability,
                    _itemManager.GetDurability(signal.ItemType));
            }
            else
            {
                SlotView.Clear();
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Runs after the Update calls in the frame and follows touch input only. With no touches,
        /// the slot stays where it was last placed.
        /// </summary>
        public void LateUpdate()
        {
            if (Input.touchCount > 0)
                SlotView.transform.position = Input.touches[0].position;
        }
    }
}
