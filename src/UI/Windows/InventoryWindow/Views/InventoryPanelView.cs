/*
 * During injection it spawns six slot views from the panel pool, wires each click to
 * EquipmentClickSignal with that slot's index, and registers with WindowManager. After that it
 * only reacts to signals: slot changes redraw the matching view, and selection changes move the
 * highlight from the previous view to the new one.
 */
using System.Collections.Generic;
using Game.Managers.ItemManager;
using Game.UI.Windows.InventoryWindow.Signals;
using Game.UI.Windows.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.InventoryWindow.Views
{
    /// <summary>
    /// Quick-access bar that mirrors the first _panelSlotCount inventory slots, which is 6.
    /// </summary>
    internal class InventoryPanelView : MonoBehaviour, IWindow
    {
        private ItemManager _itemManager;
        private InventorySlotView.PoolPanel _poolPanel;
        private SignalBus _signalBus;
        private InventorySlotView[] _slotViews;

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
        public void Construct(SignalBus signalBus, ItemManager itemManager, WindowManager windowManager,
            InventorySlotView.PoolPanel poolPanel)
        {
            _signalBus = signalBus;
            _itemManager = itemManager;
            _poolPanel = poolPanel;

            _signalBus.Subscribe<InventorySlotChangedSignal>(OnInventorySlotChanged);
            _signalBus.Subscribe<InventorySelectionChangedSignal>(OnInventorySelectionChanged);

            var viewsList = new List<InventorySlotView>();
            // _panelSlotCount is a field initializer, so it is already 6 when injection runs.
            for (var i = 0; i < _panelSlotCount; i++)
            {
                var slotView = _poolPanel.Spawn();
                viewsList.Add(slotView);

                // The loop variable is copied so that each lambda captures its own index;
                // capturing i would make every click report 6.
                var j = i;
                slotView.OnClick += () => { OnSlotClick(j); };
            }

            _slotViews = viewsList.ToArray();

            windowManager.RegisterWindow(this);
        }

        private int _previousSelectedIndex = -1;
        private int _panelSlotCount = 6;

        public void OnSlotClick(int index)
        {
            _signalBus.Fire(new EquipmentClickSignal
            {
                Index = index
            });
        }

        /// <summary>
        /// Slot indexes at or above the number of views (6) belong to the main inventory and are
        /// ignored here.
        /// </summary>
        public void OnInventorySlotChanged(InventorySlotChangedSignal signal)
        {
            if (signal.Index < _slotViews.Length)
            {
                if (signal.Count > 0)
                {
                    _slotViews[signal.Index].Set(signal.Count, signal.ItemType, signal.Durability,
                        _itemManager.GetDurability(signal.ItemType));
                }
                else
                {
                    _slotViews[signal.Index].Clear();
                }
            }
        }

        /// <summary>
        /// Unlike the slot handler, this indexes _slotViews without a range check, so the selected
        /// index is expected to be below 6.
        /// </summary>
        public void OnInventorySelectionChanged(InventorySelectionChangedSignal signal)
        {
            // -1 means nothing has been highlighted yet, so there is no previous view to turn off
            // on the first selection.
            if (_previousSelectedIndex > -1)
            {
                _slotViews[_previousSelectedIndex].SetSelected(false);
            }

            _previousSelectedIndex = signal.Index;
            _slotViews[signal.Index].SetSelected(true);
        }

        /// <summary>
        /// Removes both subscriptions made in Construct. The null checks allow for a view that was
        /// never injected.
        /// </summary>
        public void Dispose()
        {
            _signalBus?.TryUnsubscribe<InventorySlotChangedSignal>(OnInventorySlotChanged);
            _signalBus?.TryUnsubscribe<InventorySelectionChangedSignal>(OnInventorySelectionChanged);
        }
    }
}
