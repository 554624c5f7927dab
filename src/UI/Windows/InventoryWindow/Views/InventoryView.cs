/*
 * The main inventory grid, with 39 cells covering the indexes after the first six slots. Construct
 * spawns the cells from PoolInventory, wires each click to an absolute inventory index, subscribes
 * to slot changes and registers the window. Initialize then hides the grid and hooks the close
 * button, which asks for closing through InventoryCloseRequestSignal instead of hiding the grid
 * directly. Hovering sets the CanvasGroup alpha to 1, and leaving sets it to 0.8.
 */
using System.Collections.Generic;
using Game.UI.Windows.InventoryWindow.Signals;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.InventoryWindow.Views
{
	internal class InventoryView : MonoBehaviour, IInitializable, Interfaces.IWindow, IPointerEnterHandler, IPointerExitHandler
	{
		private CanvasGroup _canvasGroup;
		private InventoryClickSignal _inventoryClickSignal;
		private InventoryCloseRequestSignal _inventoryCloseRequestSignal;
		private InventorySlotChangedSignal _inventorySlotChangedSignal;
		private Managers.ItemManager.ItemManager _itemManager;
		private SignalBus _signalBus;
		private InventorySlotView[] _slotViews;
		private readonly int _slotCount = 39;
		/// <summary>
		/// This is the number of leading inventory indexes not drawn here: view cell i stands for
		/// index i + 6.
		/// </summary>
		private readonly int _panelSlotCount = 6;
		private WindowManager _windowManager;

		private InventorySlotView.PoolInventory _poolInventory;

		public Button CloseButton;

		public void Initialize()
		{
			this.Hide();
			this.CloseButton?.onClick.AddListener(this.OnCloseButtonClick);
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			this._canvasGroup.alpha = 1f;
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			this._canvasGroup.alpha = 0.8f;
		}

		public bool IsShowing()
		{
			return this.gameObject.activeSelf;
		}

		public void Show(params object[] args)
		{
			this.gameObject.SetActive(true);
		}

		public void Hide()
		{
			this.gameObject.SetActive(false);

			// Hiding the inventory also hides the chest window if it is open. This needs
			// _windowManager from Construct, including for the Hide call in Initialize.
			if (_windowManager.GetWindow<ChestWindow.ChestWindow>().IsShowing())
			{
				_windowManager.Hide<ChestWindow.ChestWindow>();
			}
		}

		private void Awake()
		{
			this._canvasGroup = this.GetComponent<CanvasGroup>();
		}

		[Inject]
		public void Construct(SignalBus signalBus, Managers.ItemManager.ItemManager itemManager, WindowManager windowManager, InventorySlotView.PoolInventory poolInventory)
		{
			this._signalBus = signalBus;
			this._windowManager = windowManager;
			this._itemManager = itemManager;
			this._poolInventory = poolInventory;
			this._signalBus.Subscribe<InventorySlotChangedSignal>(this.OnInventorySlotChanged);

			List<InventorySlotView> localSlotViews = new List<InventorySlotView>();
			for (var i = 0; i < _slotCount; i++)
			{
				var slotView = _poolInventory.Spawn();
				localSlotViews.Add(slotView);

				// A copy of the loop counter is taken for the closure; capturing i itself would
				// give every cell the final value 39.
				int index = i;
				slotView.OnClick += () => OnSlotClick(index);
			}

			_slotViews = localSlotViews.ToArray();

			windowManager.RegisterWindow(this);
		}

		public void OnCloseButtonClick()
		{
			this._signalBus.Fire(new InventoryCloseRequestSignal());
		}

		public void OnSlotClick(int index)
		{
			// Cell 0 reports index 6, and cell 38 reports index 44.
			this._signalBus.Fire(new InventoryClickSignal { Index = index + this._panelSlotCount });
		}

		public void OnInventorySlotChanged(InventorySlotChangedSignal signal)
		{
			// Indexes 0 to 5 are ignored. Index 10 updates cell 4, and a count of 0 or less clears
			// that cell.
			if (signal.Index > this._panelSlotCount - 1)
			{
				if (signal.Count > 0)
				{
					this._slotViews[signal.Index - this._panelSlotCount].Set(signal.Count, signal.ItemType, signal.Durability, this._itemManager.GetDurability(signal.ItemType));
				}
				else
				{
					this._slotViews[signal.Index - this._panelSlotCount].Clear();
				}
			}
		}

		private void OnDestroy()
		{
			this._signalBus?.TryUnsubscribe<InventorySlotChangedSignal>(this.OnInventorySlotChanged);
		}
	}
}
