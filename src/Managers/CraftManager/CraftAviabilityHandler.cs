/*
 * Decides, for each craft recipe, whether the player can currently craft it. A recipe needs the
 * required level and the price in the inventory, and a locked recipe must also have been unlocked
 * by the server. The table is rebuilt on every craft configuration load, then updated on level
 * changes, inventory slot changes and UnlockItems messages. A CraftAviabilityChangedSignal is
 * fired only when an entry changes, except after a server unlock, which always fires. The unlocked
 * set only grows and survives configuration reloads. IsAviable is valid only for item types in the
 * loaded configuration.
 */
using System;
using System.Collections.Generic;
using Game.Managers.CraftManager.Signals;
using Game.Managers.ConnectionManager;
using Game.Managers.LevelManager;
using Game.Managers.LevelManager.Signals;
using Game.UI.UnlockedRecipe.Signals;
using Game.UI.Windows.InventoryWindow;
using Game.UI.Windows.InventoryWindow.Signals;
using Zenject;

namespace Game.Managers.CraftManager
{
    public class CraftAviabilityHandler : IInitializable, IDisposable
    {
        /// <summary>
        /// Keys are exactly the item types of the current definitions; looking up any other type
        /// throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<ServerDefinitions.ItemType, bool> _aviability    = new Dictionary<ServerDefinitions.ItemType, bool>();
        /// <summary>
        /// Filled only from UnlockItems messages and never cleared here.
        /// </summary>
        private readonly HashSet<ServerDefinitions.ItemType>         _unlockedItems = new HashSet<ServerDefinitions.ItemType>();
        private readonly CraftConfiguration                          _configuration;
        private readonly ConnectionManager.ConnectionManager         _connectionManager;
        private readonly InventoryModel                              _inventoryModel;
        private readonly LevelManager.LevelManager                   _levelManager;
        private readonly SignalBus                                   _signalBus;
        private          CraftConfiguration.CraftDef[]               _allDefinitions;

        public CraftAviabilityHandler(CraftConfiguration         configuration,
                                      SignalBus                  signalBus,
                                      LevelManager.LevelManager  levelManager,
                                      InventoryModel             inventoryModel,
                                      ConnectionManager.ConnectionManager connectionManager)
        {
            // Starts empty, so the level and inventory handlers loop over nothing until the first
            // configuration load.
            _allDefinitions    = new CraftConfiguration.CraftDef[0];
            _configuration     = configuration;
            _signalBus         = signalBus;
            _levelManager      = levelManager;
            _inventoryModel    = inventoryModel;
            _connectionManager = connectionManager;
        }

        public void Dispose()
        {
            _signalBus.Unsubscribe<InventorySlotChangedSignal>(OnInventorySlotChanged);
            _signalBus.Unsubscribe<LevelUpdatedSignal>(OnLevelUpdated);
            _signalBus.Unsubscribe<CraftConfigurationLoadedSignal>(OnConfigurationLoaded);
            _connectionManager.UnlistenMessage(ServerDefinitions.MessageType.UnlockItems, OnItemsUnlocked);
        }

        /// <inheritdoc />
        public void Initialize()
        {
            foreach (var craftDef in _allDefinitions)
                _aviability.Add(craftDef.ItemType, false);

            _signalBus.Subscribe<InventorySlotChangedSignal>(OnInventorySlotChanged);
            _signalBus.Subscribe<LevelUpdatedSignal>(OnLevelUpdated);
            _signalBus.Subscribe<CraftConfigurationLoadedSignal>(OnConfigurationLoaded);
            _connectionManager.ListenMessage(ServerDefinitions.MessageType.UnlockItems, OnItemsUnlocked);
        }

        /// <summary>
        /// Each recipe starts at false, so UpdateAviability fires a signal only for recipes that
        /// are craftable right now.
        /// </summary>
        private void OnConfigurationLoaded()
        {
            _aviability.Clear();
            _allDefinitions = _configuration.GetAllDefinitions();

            foreach (var craftDef in _allDefinitions)
            {
                _aviability.Add(craftDef.ItemType, false);
                UpdateAviability(craftDef);
            }
        }

        public bool IsHidden(CraftConfiguration.CraftDef def)
        {
            // A recipe is hidden only while it is locked and not yet unlocked; an unlocked or
            // never-locked recipe is shown even if it is unaffordable.
            return def.Locked && !_unlockedItems.Contains(def.ItemType);
        }

        public bool IsUnlocked(ServerDefinitions.ItemType type)
        {
            return _unlockedItems.Contains(type);
        }

        /// <summary>
        /// The hard cast throws if the content is not UnlockItems. Item ids arrive as numbers and
        /// are cast straight to ItemType. CraftUnlockedSignal fires only for types not already
        /// unlocked, and only when the message asks for notification. Types with no craft
        /// definition, including all types before the configuration loads, are just recorded as
        /// unlocked.
        /// </summary>
        private void OnItemsUnlocked(ServerDefinitions.NetworkMessage obj)
        {
            var unlockItemsMessage = (UnlockItems)obj.Content;
            foreach (var it in unlockItemsMessage.Items)
            {
                var itemType = (ServerDefinitions.ItemType)it;
                if (!_unlockedItems.Contains(itemType) && unlockItemsMessage.IsNotify)
                    _signalBus.Fire(new CraftUnlockedSignal
                                {
                                    ItemUnlocked = itemType,
                                });

                _unlockedItems.Add(itemType);
                var definition = _configuration.GetDefinition(itemType);
                if (definition != null)
                    UpdateAviability(definition, true);
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for types missing from the current configuration, including
        /// every type before the first load.
        /// </summary>
        public bool IsAviable(ServerDefinitions.ItemType itemType)
        {
            return _aviability[itemType];
        }

        /// <summary>
        /// Rechecks only recipes that are currently unavailable and whose required level has been
        /// reached. For example, reaching level 5 rechecks an unavailable level-5 recipe but skips
        /// level-6 recipes and already-available ones.
        /// </summary>
        private void OnLevelUpdated(LevelUpdatedSignal signal)
        {
            foreach (var craftDef in _allDefinitions)
                if (!_aviability[craftDef.ItemType] && signal.Level >= craftDef.Level)
                    UpdateAviability(craftDef);
        }

        /// <summary>
        /// Worked example: at level 4, a level-3 locked recipe that is affordable but not unlocked
        /// evaluates to false. It flips to true after the unlock. A signal is sent only on a
        /// change, or when force is set.
        /// </summary>
        private void UpdateAviability(CraftConfiguration.CraftDef def, bool force = false)
        {
            var isAviable = _levelManager.GetCurrentLevel() >= def.Level
                            && _inventoryModel.HasPrice(def.Price)
                            && (!def.Locked || _unlockedItems.Contains(def.ItemType));

            if (isAviable != _aviability[def.ItemType] || force)
            {
                _aviability[def.ItemType] = isAviable;
                _signalBus.Fire(new CraftAviabilityChangedSignal
                            {
                                Aviable  = isAviable,
                                ItemType = def.ItemType,
                            });
            }
        }

        /// <summary>
        /// Any slot change rechecks every recipe, since any price may depend on the changed slot.
        /// </summary>
        private void OnInventorySlotChanged(InventorySlotChangedSignal signal)
        {
            foreach (var craftDef in _allDefinitions)
                UpdateAviability(craftDef);
        }
    }
}
