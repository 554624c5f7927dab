/*
 * Keeps a client copy of a chest's slot contents, rebuilds it from each replicated grid and fires
 * it as a ChestUpdatedSignal carrying the entity id. The 20 slot objects are created once and
 * reused. GetItems and the signal expose only the first _slotsCount of them. Dispose detaches the
 * replication handler.
 */
using System;
using System.Linq;
using Game.Managers.EntityManager.Entities.Classes;
using Game.UI.Windows.ChestWindow;
using Game.UI.Windows.InventoryWindow;
using Zenject;

namespace Game.Managers.EntityManager.Entities.Components
{
    public class ChestComponent : IDisposable, IChestController, IComponent
    {
        private readonly IEntity _entity;
        private readonly InventorySlot[] _slots;
        private readonly SignalBus _signalBus;
        /// <summary>
        /// Visible slot count, replaced by the first grid value on each update; Take caps it at the
        /// 20 allocated slots.
        /// </summary>
        private int _slotsCount = 20;

        public ChestComponent(IEntity entity, SignalBus signalBus)
        {
            _entity = entity;
            _signalBus = signalBus;
            _entity.GetReplicationHandler().ChestReplicationHandler += OnChestReplicated;
            _slots = new InventorySlot[20];
            for(var i = 0; i < _slots.Length; i++)
                _slots[i] = new InventorySlot();
        }

        public InventorySlot[] GetItems()
        {
            return _slots.Take(_slotsCount).ToArray();
        }

        public bool IsTickable()
        {
            return false;
        }

        public bool IsLateTickable()
        {
            return false;
        }

        public void Initialize()
        {
        }

        public void Tick()
        {
        }

        public void LateTick()
        {
        }

        public void Dispose()
        {
            _entity.GetReplicationHandler().ChestReplicationHandler -= OnChestReplicated;
        }

        private void OnChestReplicated(ChestComponentRepl obj)
        {
            // Only Count is cleared, so slots missing from this update keep their old type and
            // durability but hold zero items.
            foreach (var slot in _slots)
                slot.Count = 0;

            if (obj.Grid.Count > 0)
                _slotsCount = obj.Grid[0];
            
            // After the count, the grid is a run of four-value records: slot id, count, item type,
            // durability. E.g. [12, 3, 5, 7, 80] shows 12 slots and puts 5 items of type 7 with
            // durability 80 in slot 3.
            for (var i = 1; i < obj.Grid.Count; i+=4)
            {
                var slotId = obj.Grid[i];
                var count = obj.Grid[i + 1];
                var type = (ServerDefinitions.ItemType) obj.Grid[i + 2];
                var durabilityValue = obj.Grid[i + 3];
                _slots[slotId].Count = count;
                _slots[slotId].ItemType = type;
                _slots[slotId].Durability = durabilityValue;
            }

            // The signal gets a new array but holds the same slot objects, so later updates change
            // the slots listeners already hold.
            _signalBus.Fire(new ChestUpdatedSignal()
            {
                Id = _entity.GetId(), Slots = _slots.Take(_slotsCount).ToArray()
            });
        }
    }
}
