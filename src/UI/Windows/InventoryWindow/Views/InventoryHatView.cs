/*
 * Shows the equipped hat in a child slot view and registers itself with WindowManager as a window
 * that starts hidden. It redraws from InventoryHatChangedSignal, and a click on the slot only
 * fires HatClickSignal for other code to handle.
 */
using Game.Managers.ItemManager;
using Game.UI.Windows.InventoryWindow.Signals;
using Game.UI.Windows.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.InventoryWindow.Views
{
    internal class InventoryHatView : MonoBehaviour, IWindow
    {
        private ItemManager _itemManager;
        private SignalBus _signalBus;
        private InventorySlotView _slotView;

        public void Show(params object[] args)
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public bool IsShowing()
        {
            return gameObject.activeSelf;
        }

        public void Initialize()
        {
            Hide();
        }

        [Inject]
        public void Construct(SignalBus signalBus, ItemManager itemManager, WindowManager windowManager)
        {
            _signalBus = signalBus;
            _itemManager = itemManager;

            _signalBus.Subscribe<InventoryHatChangedSignal>(OnHatChanged);

            // The first InventorySlotView found on this object or its children is used, so there
            // must be one, or the next line throws.
            _slotView = GetComponentInChildren<InventorySlotView>();
            _slotView.OnClick += () => { OnSlotClick(); };
            windowManager.RegisterWindow(this);
        }

        private void OnHatChanged(InventoryHatChangedSignal signal)
        {
            if (signal.Count > 0)
            {
                _slotView.Set(signal.Count, signal.ItemType, signal.Durability,
                    _itemManager.GetDurability(signal.ItemType));
            }
            else
            {
                _slotView.Clear();
            }
        }

        public void OnSlotClick()
        {
            _signalBus.Fire(new HatClickSignal());
        }

        /// <summary>
        /// The null check covers the case where Construct never ran, because then _signalBus was
        /// never set.
        /// </summary>
        public void Dispose()
        {
            _signalBus?.TryUnsubscribe<InventoryHatChangedSignal>(OnHatChanged);
        }
    }
}
