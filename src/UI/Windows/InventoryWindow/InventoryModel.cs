/*
 * Keeps the client's copy of the inventory: 45 item slots, a cursor slot for the item being
 * carried, a hat slot, a shield slot and the selected slot index. Each mutating method first
 * updates the stored slot and then fires a SignalBus signal that carries the new values, which the
 * views subscribe to. A change to the slot at the selected index also fires
 * InventorySelectedSlotChangedSignal. The query methods only read the slots and fire nothing.
 */
using System;
using Game.Managers.BuildingManager;
using Game.UI.Windows.InventoryWindow.Signals;
using ServerDefinitions;
using Zenject;

namespace Game.UI.Windows.InventoryWindow
{
    /// <summary>
    /// A slot counts as empty when Count is zero or below. Clear resets only Count and leaves
    /// ItemType and Durability unchanged, so the type of an empty slot is whatever it last held.
    /// </summary>
    public class InventorySlot
    {
        public int Count;
        public int Durability;
        public ItemType ItemType;

        public bool IsEmpty()
        {
            return Count <= 0;
        }

        public void Set(int count, ItemType itemType, int durability)
        {
            Count = count;
            ItemType = itemType;
            Durability = durability;
        }

        public void Clear()
        {
            Count = 0;
        }
    }

    public class InventoryModel
    {
        private readonly InventorySlot _cursor;

        private readonly InventorySlot _hat;
        private readonly InventorySlot _shield;
        /// <summary>
        /// Fixed at 45 slots; any index outside 0..44 passed to the slot methods throws
        /// IndexOutOfRangeException.
        /// </summary>
        private readonly InventorySlot[] _inventorySlots;
        private int _selectedIndex;
        private readonly SignalBus _signalBus;

        public InventoryModel(SignalBus signalBus)
        {
            _signalBus = signalBus;
            _inventorySlots = new InventorySlot[45];
            for (var i = 0; i < _inventorySlots.Length; i++)
            {
                _inventorySlots[i] = new InventorySlot
                {
                    Count = 0,
                    ItemType = ItemType.Hand
                };
            }

            _cursor = new InventorySlot
            {
                Count = 0,
                ItemType = ItemType.Hand
            };

            _selectedIndex = 0;
            _hat = new InventorySlot
            {
                Count = 0,
                ItemType = ItemType.Hand
            };
            _shield = new InventorySlot
            {
                Count = 0,
                ItemType = ItemType.Hand
            };
        }

        /// <summary>
        /// Each price item is checked on its own against the whole inventory, so two entries of the
        /// same type are not added together: two entries each needing 3 of a type both pass with 3
        /// in stock. An empty array returns true.
        /// </summary>
        public bool HasPrice(BuildingConfiguration.PriceItem[] priceItems)
        {
            foreach (var priceItem in priceItems)
            {
                if (!HasPrice(priceItem))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Adds up counts over the slots of the matching type and returns as soon as the running
        /// total reaches the required count. Example: it needs 10, the matching slots hold 4 then
        /// 7, the total becomes 11 at the second slot, and it returns true. If no slot has the
        /// type, it returns false even when the required count is 0.
        /// </summary>
        public bool HasPrice(BuildingConfiguration.PriceItem priceItem)
        {
            var count = 0;
            foreach (var slot in _inventorySlots)
            {
                if (slot.ItemType != priceItem.ItemType)
                    continue;
                count += slot.Count;
                if (count >= priceItem.Count)
                    return true;
            }

            return false;
        }

        public int GetSelectedIndex()
        {
            return _selectedIndex;
        }

        public InventorySlot GetSlot(int index)
        {
            return _inventorySlots[index];
        }

        /// <summary>
        /// Fires the slot-changed signal with the passed values and then, for the selected index, a
        /// signal holding the stored InventorySlot object itself, so listeners see later changes to
        /// that object.
        /// </summary>
        public void SetSlot(int index, int count, ItemType itemType, int durability)
        {
            _inventorySlots[index].Set(count, itemType, durability);
            _signalBus.Fire(new InventorySlotChangedSignal
            {
                Index = index,
                Count = count,
                Durability = durability,
                ItemType = itemType
            });
            if (index == _selectedIndex)
            {
                _signalBus.Fire(new InventorySelectedSlotChangedSignal
                {
                    Slot = _inventorySlots[_selectedIndex]
                });
            }
        }

        /// <summary>
        /// The signal reports Hand with durability -1 as an empty slot, while the stored slot keeps
        /// its old type and durability and only its count becomes 0.
        /// </summary>
        public void ClearSlot(int index)
        {
            _inventorySlots[index].Clear();
            _signalBus.Fire(new InventorySlotChangedSignal
            {
                Index = index,
                Count = 0,
                Durability = -1,
                ItemType = ItemType.Hand
            });

            if (index == _selectedIndex)
            {
                _signalBus.Fire(new InventorySelectedSlotChangedSignal
                {
                    Slot = _inventorySlots[_selectedIndex]
                });
            }
        }

        public void SetCursor(int count, ItemType itemType, int durability)
        {
            _cursor.Set(count, itemType, durability);
            _signalBus.Fire(new InventoryCursorChangedSignal
            {
                Count = count,
                ItemType = itemType,
                Durability = durability
            });
        }

        public void ClearCursor()
        {
            _cursor.Clear();
            _signalBus.Fire(new InventoryCursorChangedSignal
            {
                Count = 0,
                ItemType = ItemType.Hand,
                Durability = -1
            });
        }

        /// <summary>
        /// Takes any index without a range check. Both signals fire even when the index is the same
        /// as before.
        /// </summary>
        public void SelectSlot(int index)
        {
            _selectedIndex = index;
            _signalBus.Fire(new InventorySelectionChangedSignal
            {
                Index = _selectedIndex
            });
            _signalBus.Fire(new InventorySelectedSlotChangedSignal
            {
                Slot = _inventorySlots[_selectedIndex]
            });
        }

        public bool IsCursorEmpty()
        {
            return _cursor.IsEmpty();
        }
        
        /// <summary>
        /// Returns the total across all slots of the type. Cleared slots that still carry the type
        /// add 0.
        /// </summary>
        public int GetItemCount(ItemType itemType)
        {
            var result = 0;
            foreach (var slot in _inventorySlots)
            {
                if (slot.ItemType != itemType)
                    continue;

                result += slot.Count;
            }

            return result;
        }

        /// <summary>
        /// Only Count and ItemType are written, so the signal carries whatever durability the hat
        /// slot already held, which starts at 0.
        /// </summary>
        public void SetHat(ItemType hatType)
        {
            _hat.Count = 1;
            _hat.ItemType = hatType;
            
            _signalBus.Fire(new InventoryHatChangedSignal
            {
                Count = _hat.Count,
                ItemType = _hat.ItemType,
                Durability = _hat.Durability
            });
        }

        public bool IsHaveHat()
        {
            return _hat.Count > 0;
        }

        public ItemType GetHat()
        {
            return _hat.ItemType;
        }
        
        /// <summary>
        /// ItemType is left as it was, so GetHat still returns the last hat after clearing; check
        /// IsHaveHat first.
        /// </summary>
        public void ClearHat()
        {
            _hat.Count = 0;
            
            _signalBus.Fire(new InventoryHatChangedSignal
            {
                Count = 0,
                Durability = -1,
                ItemType = ItemType.Hand
            });
        }
        
        public void SetShield(ItemType shieldType, int durability)
        {
            _shield.Count = 1;
            _shield.Durability = durability;
            _shield.ItemType = shieldType;
            
            _signalBus.Fire(new InventoryShieldChangedSignal
            {
                Count = _shield.Count,
                Durability = _shield.Durability,
                ItemType = _shield.ItemType
            });
        }

        public bool IsHaveShield()
        {
            return _shield.Count > 0;
        }

        public ItemType GetShield()
        {
            return _shield.ItemType;
        }
        
        /// <summary>
        /// As with the hat, GetShield still returns the last shield type after this call.
        /// </summary>
        public void ClearShield()
        {
            _shield.Count = 0;
            
            _signalBus.Fire(new InventoryShieldChangedSignal
            {
                Count = 0,
                Durability = -1,
                ItemType = ItemType.Hand
            });
        }
    }
}
