/*
 * Shows the shield equipment slot. Construct subscribes to InventoryShieldChangedSignal, takes the
 * first InventorySlotView on this object or its children, forwards that slot's clicks as
 * ShieldClickSignal and registers the view with the WindowManager. Each shield change either fills
 * the slot or clears it, and Dispose removes the subscription made in Construct.
 */
using System;
using Game.Managers.ItemManager;
using Game.UI.Windows.InventoryWindow.Signals;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.InventoryWindow.Views
{
	internal class InventoryShieldView : MonoBehaviour, Interfaces.IWindow
	{
		private Managers.ItemManager.ItemManager _itemManager;
		private SignalBus _signalBus;
		private InventorySlotView _slotView;
		private InventoryShieldChangedSignal _inventoryShieldChangedSignal;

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
		// Esta declaración es necesaria por Zenject
		public void Construct(SignalBus signalBus, Managers.ItemManager.ItemManager itemManager, WindowManager windowManager)
		{
			this._itemManager = itemManager;
			this._signalBus = signalBus;
			this._signalBus.Subscribe<InventoryShieldChangedSignal>(this.OnShieldChanged);
			this._slotView = GetComponentInChildren<InventorySlotView>();
			this._slotView.OnClick += () => OnSlotClick();
			windowManager.RegisterWindow(this);
		}

		private void OnShieldChanged(InventoryShieldChangedSignal signal)
		{
			// A count of 0 or less empties the slot. Otherwise the maximum durability for the item
			// type comes from ItemManager, so the slot can size its durability bar.
			if (signal.Count > 0)
			{
				this._slotView.Set(signal.Count, signal.ItemType, signal.Durability, this._itemManager.GetDurability(signal.ItemType));
			}
			else
			{
				this._slotView.Clear();
			}
		}

		public void OnSlotClick()
		{
			this._signalBus.Fire<ShieldClickSignal>();
		}

		public void Dispose()
		{
			this._signalBus.Unsubscribe<InventoryShieldChangedSignal>(this.OnShieldChanged);
		}
	}
}
