/*
 * Plain data classes carried on Zenject's SignalBus between the inventory views and the code that
 * owns the inventory; they hold no logic.
 */
using System;
using Game.Managers.ItemManager;
using Game.UI.Windows.InventoryWindow.Views;

namespace Game.UI.Windows.InventoryWindow.Signals
{
	public class InventorySelectedSlotChangedSignal
	{
		public InventorySlot Slot;
	}

	public class InventorySelectionChangedSignal
	{
		public int Index;
	}

	class EquipmentClickSignal
	{
		public int Index;
	}

	class InventoryClickSignal
	{
		public int Index;
	}

	class InventoryCloseRequestSignal
	{
	}

	public class InventorySlotChangedSignal
	{
		public int Count;
		public int Durability;
		/// <summary>
		/// This is an absolute inventory index. InventoryView treats indexes 0 to 5 as panel slots
		/// and a Count of 0 or less as an empty slot.
		/// </summary>
		public int Index;
		public ServerDefinitions.ItemType ItemType;
	}

	public class InventoryShieldChangedSignal
	{
		public int Count;
		public int Durability;
		public ServerDefinitions.ItemType ItemType;
	}

	public class ShieldClickSignal
	{
	}

	public class HatClickSignal
	{
	}

	public class InventoryHatChangedSignal
	{
		public int Count;
		public int Durability;
		public ServerDefinitions.ItemType ItemType;
	}

	public class InventoryCursorChangedSignal
	{
		public int Count;
		public int Durability;
		public ServerDefinitions.ItemType ItemType;
	}

	public class InventorySlotDownSignal
	{
		/// <summary>
		/// InventorySlotView sets this to the slot's OnClick delegate as it stands when the signal
		/// fires.
		/// </summary>
		public System.Action Exit;
	}
}
