/*
 * Applies server inventory replication messages to InventoryModel. Initialize subscribes one
 * handler to each of five message types on ConnectionManager, and Dispose removes the same five.
 * Each handler casts the message content to its payload type and treats a Type of -1 or below as
 * an empty slot. The full-inventory handler also works out how much of each item type was gained
 * or lost, and it pushes those amounts as notifications after every entry has been applied.
 */
using System;
using System.Collections.Generic;
using Game.Managers.BuildingManager;
using Game.Managers.ConnectionManager;
using Game.UI.Windows.BulletDisplay;
using Game.UI.Windows.CraftWindow;
using ServerDefinitions;
using Zenject;
using BuildingWindow = Game.UI.Windows.BuildingWindow.BuildingWindow;
using UIInventoryNotifyManager = Game.UI.InventoryNotify.UIInventoryNotifyManager;

namespace Game.UI.Windows.InventoryWindow
{
    internal class InventoryReplicateHandler : IDisposable, IInitializable
    {
        private readonly BuildingRadius _buildingRadius;
        private readonly BulletDisplay.BulletDisplay _bulletDisplay;
        private readonly ConnectionManager _connectionManager;
        private readonly InventoryController _inventoryController;
        private readonly InventoryModel _inventoryModel;

        /// <summary>
        /// This collection is reused on every message and cleared at the start of
        /// OnReplicateInventory, so it only holds totals for the current message.
        /// </summary>
        private readonly Dictionary<ItemType, int> _notifyCollection = new Dictionary<ItemType, int>();
        private readonly UIInventoryNotifyManager _uiInventoryNotifyManager;
        private readonly WindowManager _windowManager;

        public InventoryReplicateHandler(ConnectionManager connectionManager, InventoryModel inventoryModel,
            InventoryController inventoryController, UIInventoryNotifyManager uiInventoryNotifyManager,
            WindowManager windowManager, BuildingRadius buildingRadius, BulletDisplay.BulletDisplay bulletDisplay)
        {
            _connectionManager = connectionManager;
            _inventoryModel = inventoryModel;
            _inventoryController = inventoryController;
            _uiInventoryNotifyManager = uiInventoryNotifyManager;
            _windowManager = windowManager;
            _buildingRadius = buildingRadius;
            _bulletDisplay = bulletDisplay;
        }

        public void Dispose()
        {
            _connectionManager.UnlistenMessage(MessageType.ReplicateInventory, OnReplicateInventory);
            _connectionManager.UnlistenMessage(MessageType.ReplicateInventoryCursor, OnReplicateInventoryCursor);
            _connectionManager.UnlistenMessage(MessageType.ReplicateInventoryActiveSlot, OnReplicateInventoryActiveSlot);
            _connectionManager.UnlistenMessage(MessageType.ReplicateInventoryHatSlot, OnReplicateInventoryHatSlot);
            _connectionManager.UnlistenMessage(MessageType.ReplicateInventoryShieldSlot, OnReplicateInventoryShieldSlot);
        }

        public void Initialize()
        {
            _connectionManager.ListenMessage(MessageType.ReplicateInventory, OnReplicateInventory);
            _connectionManager.ListenMessage(MessageType.ReplicateInventoryCursor, OnReplicateInventoryCursor);
            _connectionManager.ListenMessage(MessageType.ReplicateInventoryActiveSlot, OnReplicateInventoryActiveSlot);
            _connectionManager.ListenMessage(MessageType.ReplicateInventoryHatSlot, OnReplicateInventoryHatSlot);
            _connectionManager.ListenMessage(MessageType.ReplicateInventoryShieldSlot, OnReplicateInventoryShieldSlot);
        }

        private void OnReplicateInventoryHatSlot(NetworkMessage message)
        {
            var replicateInventoryHatSlot = (ReplicateInventoryHatSlot) message.Content;

            if (replicateInventoryHatSlot.Type > -1)
            {
                _inventoryModel.SetHat((ItemType) replicateInventoryHatSlot.Type);
            }
            else
                _inventoryModel.ClearHat();
        }

        private void OnReplicateInventoryShieldSlot(NetworkMessage message)
        {
            var replicateInventoryShieldSlot = (ReplicateInventoryShieldSlot) message.Content;

            if (replicateInventoryShieldSlot.Type > -1)
            {
                _inventoryModel.SetShield((ItemType) replicateInventoryShieldSlot.Type,
                    replicateInventoryShieldSlot.Durability);
            }
            else
                _inventoryModel.ClearShield();
        }

        /// <summary>
        /// Index, Count, Type and Durability are parallel lists that are read at the same position
        /// i. The notification difference is measured against the model's old count before SetSlot
        /// overwrites it.
        /// </summary>
        public void OnReplicateInventory(NetworkMessage message)
        {
            var replicateInventory = (ReplicateInventory) message.Content;
            _notifyCollection.Clear();

            // This is worked out once per message. It is true only when the craft window and the
            // building window are both closed and the building radius object is inactive.
            var noBuildUiShown = !_windowManager.GetWindow<CraftWindow.CraftWindow>().IsShowing() &&
                              !_windowManager.GetWindow<BuildingWindow.BuildingWindow>().IsShowing() &&
                              !_buildingRadius.gameObject.activeSelf;

            for (var i = 0; i < replicateInventory.Index.Count; i++)
            {
                var index = replicateInventory.Index[i];
                var count = replicateInventory.Count[i];
                var type = replicateInventory.Type[i];
                var durability = replicateInventory.Durability[i];

                if (type > -1)
                {
                    // Only in Gameplay mode, and not for a hat or shield arriving in slots 0..9.
                    if (_inventoryController.GetMode() == InventoryController.InventoryMode.Gameplay &&
                        !(index <= 9 && (type == (int) ItemType.Hat || type == (int) ItemType.Shield)))
                    {
                        // Reads the stored count before the update. The comparison uses that count
                        // even if the slot held a different type before.
                        var slot = _inventoryModel.GetSlot(index);
                        // A gain is always recorded; for example, a slot going from 2 to 5 adds
                        // +3. A loss, such as 5 going to 3, adds -2, but only when no building UI
                        // is open, the bullet display is showing and the type is not the bullet
                        // display's current type. Amounts add up by type across slots, so +3 in
                        // one slot and -1 in another gives 2.
                        if (slot.Count < count)
                        {
                            if (!_notifyCollection.ContainsKey((ItemType) type))
                                _notifyCollection[(ItemType) type] = 0;

                            _notifyCollection[(ItemType) type] += count - slot.Count;
                        }
                        else if (slot.Count > count && noBuildUiShown &&
                                 _bulletDisplay.IsShowing() &&
                                 type != (int) _bulletDisplay.GetCurrentItemType())
                        {
                            if (!_notifyCollection.ContainsKey((ItemType) type))
                                _notifyCollection[(ItemType) type] = 0;

                            _notifyCollection[(ItemType) type] += count - slot.Count;
                        }
                    }

                    _inventoryModel.SetSlot(index, count, (ItemType) type, durability);
                }
                else
                {
                    _inventoryModel.ClearSlot(index);
                }
            }

            // Sends one notify per type that was touched, including types whose gains and losses
            // cancel to 0.
            foreach (var pair in _notifyCollection)
            {
                _uiInventoryNotifyManager.PushNotify(pair.Key, pair.Value);
            }
        }

        public void OnReplicateInventoryCursor(NetworkMessage message)
        {
            var replicateInventoryCursor = (ReplicateInventoryCursor) message.Content;

            if (replicateInventoryCursor.Type > -1)
            {
                _inventoryModel.SetCursor(replicateInventoryCursor.Count, (ItemType) replicateInventoryCursor.Type,
                    replicateInventoryCursor.Durability);
            }
            else
                _inventoryModel.ClearCursor();
        }

        /// <summary>
        /// The index is passed on without a range check, so SelectSlot and the panel's selection
        /// handler receive whatever the server sent.
        /// </summary>
        public void OnReplicateInventoryActiveSlot(NetworkMessage message)
        {
            var replicateInventoryActiveSlot = (ReplicateInventoryActiveSlot) message.Content;
            _inventoryModel.SelectSlot(replicateInventoryActiveSlot.Index);
        }
    }
}
