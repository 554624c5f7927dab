/*
 * Keeps a true/false availability for every building type in the loaded configuration and fires
 * BuildingAviabilityChangedSignal whenever a type's value changes. Initialize subscribes to
 * signals about children, inventory, level, login state, configuration load and build zone, and to
 * the UnlockBuildings server message. Dispose removes the same handlers. Each handler picks the
 * definitions that could have changed and passes them to UpdateAviability, which re-runs the full
 * rule chain and stores the result. The availability map is filled only when the
 * configuration-loaded signal arrives. The unlocked set only gains entries here, and it is read by
 * the rule chain, IsHidden and IsUnlocked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Managers.AuthManager;
using Game.Managers.AuthManager.Signals;
using Game.Managers.BuildingManager.Signals;
using Game.Managers.ChildManager;
using Game.Managers.ConnectionManager;
using Game.Managers.LevelManager;
using Game.Managers.LevelManager.Signals;
using Game.UI.UnlockedRecipe.Signals;
using Game.UI.Windows.BuildingWindow.Signals;
using Game.UI.Windows.InventoryWindow;
using Game.UI.Windows.InventoryWindow.Signals;
using ServerDefinitions;
using UnityEngine;
using Zenject;

namespace Game.Managers.BuildingManager
{
    public class BuildingAviabilityHandler : IInitializable, IDisposable
    {
        private readonly AuthManager.AuthManager _authManager;
        private readonly BuildingAviabilityChangedSignal _buildingAviabilityChangedSignal;
        private readonly BuildingConfiguration _buildingConfiguration;
        private readonly ChildCountResetSignal _childCountResetSignal;
        private readonly ChildCountUpdatedSignal _childCountUpdatedSignal;
        private readonly ChildManager.ChildManager _childManager;
        private readonly ConnectionManager.ConnectionManager _connectionManager;
        private readonly BuildZoneSensor _zoneSensor;
        private readonly InventoryModel _inventoryModel;
        /// <summary>
        /// Holds the last computed availability per entity type. UpdateAviability compares against
        /// it so a signal fires only on change. Indexing it throws KeyNotFoundException for a type
        /// that was not in the last loaded configuration.
        /// </summary>
        private readonly Dictionary<EntityType, bool> _aviability = new Dictionary<EntityType, bool>();
        private readonly InventorySlotChangedSignal _inventorySlotChangedSignal;
        private readonly LevelManager.LevelManager _levelManager;
        /// <summary>
        /// Types the server has unlocked. Entries are added by OnBuildingsUnlocked and never
        /// removed here, and a Locked definition is available only if its type is in this set.
        /// </summary>
        private readonly HashSet<EntityType> _unlockedBuildings = new HashSet<EntityType>();
        private readonly SignalBus _signalBus;
        /// <summary>
        /// Snapshot of the definitions taken at configuration load, so handlers that iterate it
        /// stay in step with the keys of _aviability. It is empty until the first load, so those
        /// handlers do nothing before then.
        /// </summary>
        private BuildingConfiguration.BuildingDef[] _allDefinitions = { };

        public BuildingAviabilityHandler(BuildingConfiguration buildingConfiguration,
            ChildManager.ChildManager childManager,
            LevelManager.LevelManager levelManager,
            InventoryModel inventoryModel,
            AuthManager.AuthManager authManager,
            ConnectionManager.ConnectionManager connectionManager,
            BuildZoneSensor zoneSensor,
            SignalBus signalBus
        )
        {
            _buildingConfiguration = buildingConfiguration;
            _childManager = childManager;
            _levelManager = levelManager;
            _inventoryModel = inventoryModel;
            _authManager = authManager;
            _connectionManager = connectionManager;
            _zoneSensor = zoneSensor;
            _signalBus = signalBus;
        }

        public void Dispose()
        {
            _signalBus.Unsubscribe<ChildCountUpdatedSignal>(OnChildCountUpdated);
            _signalBus.Unsubscribe<ChildCountResetSignal>(OnChildReset);
            _signalBus.Unsubscribe<InventorySlotChangedSignal>(OnInventorySlotChanged);
            _signalBus.Unsubscribe<LevelUpdatedSignal>(OnLevelUpdated);
            _signalBus.Unsubscribe<UserAuthenticatedSignal>(OnUserAuthenticated);
            _signalBus.Unsubscribe<UserLoggedOutSignal>(OnUserLoggedOut);
            _signalBus.Unsubscribe<BuildingConfigurationLoadedSignal>(OnConfigurationLoaded);
            _signalBus.Unsubscribe<BuildZoneChangedSignal>(OnBuildZoneChanged);
            _connectionManager.UnlistenMessage(MessageType.UnlockBuildings, OnBuildingsUnlocked);
        }

        /// <summary>
        /// The handlers registered here match the list in Dispose one to one; a handler left out of
        /// Dispose would keep being called after disposal.
        /// </summary>
        public void Initialize()
        {
            _signalBus.Subscribe<ChildCountUpdatedSignal>(OnChildCountUpdated);
            _signalBus.Subscribe<ChildCountResetSignal>(OnChildReset);
            _signalBus.Subscribe<InventorySlotChangedSignal>(OnInventorySlotChanged);
            _signalBus.Subscribe<LevelUpdatedSignal>(OnLevelUpdated);
            _signalBus.Subscribe<UserAuthenticatedSignal>(OnUserAuthenticated);
            _signalBus.Subscribe<UserLoggedOutSignal>(OnUserLoggedOut);
            _signalBus.Subscribe<BuildingConfigurationLoadedSignal>(OnConfigurationLoaded);
            _signalBus.Subscribe<BuildZoneChangedSignal>(OnBuildZoneChanged);
            _connectionManager.ListenMessage(MessageType.UnlockBuildings, OnBuildingsUnlocked);
        }

        private void OnBuildZoneChanged()
        {
            // Only definitions with zone tags depend on the sensor, so the rest are skipped. This
            // loop reads the configuration's current definitions rather than the load-time
            // snapshot.
            foreach (BuildingConfiguration.BuildingDef buildingDef in _buildingConfiguration.GetAllDefinitions())
            {
                if (buildingDef.RequireZoneTags.Length == 0) continue;
                UpdateAviability(buildingDef);
            }
        }

        /// <summary>
        /// Skips types that are already unavailable, since a logout can only flip an available
        /// auth-only building to unavailable. Only available ones get rechecked.
        /// </summary>
        private void OnUserLoggedOut()
        {
            foreach (BuildingConfiguration.BuildingDef buildingDef in _allDefinitions)
            {
                if (!_aviability[buildingDef.EntityType])
                    continue;
                if (!buildingDef.RequireAuth)
                    continue;
                UpdateAviability(buildingDef);
            }
        }

        /// <summary>
        /// Resets every type to unavailable, then checks each one, so a building the player can
        /// already afford is signalled available at once.
        /// </summary>
        private void OnConfigurationLoaded()
        {
            // BuildingConfiguration keys its definitions by entity type, so each type appears once
            // and the Add calls below cannot collide after this Clear.
            _aviability.Clear();
            _allDefinitions = _buildingConfiguration.GetAllDefinitions();
            foreach (BuildingConfiguration.BuildingDef buildingDef in _allDefinitions)
            {
                _aviability.Add(buildingDef.EntityType, false);
                UpdateAviability(buildingDef);
            }
        }

        /// <summary>
        /// A building is hidden only when its definition is Locked and the server has not unlocked
        /// its type. A building that is unlocked but unaffordable stays visible.
        /// </summary>
        public bool IsHidden(BuildingConfiguration.BuildingDef def)
        {
            return def.Locked && !_unlockedBuildings.Contains(def.EntityType);
        }

        public bool IsUnlocked(EntityType type)
        {
            return _unlockedBuildings.Contains(type);
        }

        private void OnBuildingsUnlocked(NetworkMessage obj)
        {
            // The cast throws InvalidCastException if a message of this type carries other
            // content.
            UnlockBuildings content = (UnlockBuildings) obj.Content;
            foreach (int bid in content.Buildings)
            {
                EntityType buildingType = (EntityType) bid;
                // The unlocked signal fires only for a type not seen before and only when the
                // message asks for notification, so a repeated unlock list does not announce the
                // same type again.
                if (!_unlockedBuildings.Contains(buildingType) && content.IsNotify)
                {
                    _signalBus.Fire(new BuildingUnlockedSignal()
                    {
                        BuildingUnlocked = buildingType
                    });
                }
                // The type is recorded even when no definition exists for it, so a later
                // configuration load still treats it as unlocked.
                _unlockedBuildings.Add(buildingType);
                BuildingConfiguration.BuildingDef def = _buildingConfiguration.GetBuildingDefinition(buildingType);
                if (def == null)
                    continue;
                // force makes a change signal fire even when the computed value equals the stored
                // one. For example, a newly unlocked building that is still too expensive produces
                // a signal with Aviable=false.
                UpdateAviability(def, true);
            }
        }

        private void OnUserAuthenticated(UserAuthenticatedSignal signal)
        {
            foreach (BuildingConfiguration.BuildingDef buildingDef in _allDefinitions)
            {
                // Logging in can only turn an unavailable auth-only building available, so
                // buildings that are already available, and those that do not need auth, are
                // skipped.
                if (_aviability[buildingDef.EntityType])
                    continue;
                if (!buildingDef.RequireAuth)
                    continue;
                UpdateAviability(buildingDef);
            }
        }

        private void OnChildReset(ChildCountResetSignal signal)
        {
            // A reset can change the count of any type, so every definition is rechecked.
            foreach (BuildingConfiguration.BuildingDef buildingConfigurationBuildingDef in _buildingConfiguration
                .GetAllDefinitions())
            {
                UpdateAviability(buildingConfigurationBuildingDef);
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for a type missing from the last loaded configuration, and
        /// for any type before the first load.
        /// </summary>
        public bool IsAviable(EntityType entityType)
        {
            return _aviability[entityType];
        }

        private void OnLevelUpdated(LevelUpdatedSignal signal)
        {
            foreach (BuildingConfiguration.BuildingDef buildingConfigurationBuildingDef in _allDefinitions)
            {
                // Only unavailable types whose level requirement the new level meets are
                // rechecked. For example, at level 5 a definition that needs level 7 is skipped,
                // and available types are never rechecked here.
                if (_aviability[buildingConfigurationBuildingDef.EntityType])
                    continue;
                if (signal.Level < buildingConfigurationBuildingDef.Level)
                    continue;
                UpdateAviability(buildingConfigurationBuildingDef);
            }
        }

        /// <summary>
        /// Applies six requirements in order, and any failure gives false. The current level must
        /// be at least def.Level, the child count must be below Limit, the inventory must cover
        /// Price, the user must be authenticated or auth must not be required, the zone tags must
        /// be empty or accepted by the sensor, and a Locked type must be unlocked. For example,
        /// with Limit 2 and two counted children, 2 &lt; 2 fails, so the building is unavailable
        /// whatever the inventory holds.
        /// </summary>
        private void UpdateAviability(BuildingConfiguration.BuildingDef def, bool force = false)
        {
            bool aviable;
            if (_levelManager.GetCurrentLevel() >= def.Level)
            {
                if (_childManager.GetChildCount(def.EntityType, true) < def.Limit)
                {
                    if (_inventoryModel.HasPrice(def.Price))
                    {
                        if (_authManager.IsAuthenticated() || !def.RequireAuth)
                        {
                            if (def.RequireZoneTags.Length == 0 || _zoneSensor.IsZoneAviable(def.RequireZoneTags))
                            {
                                if (def.Locked)
                                {
                                    aviable = _unlockedBuildings.Contains(def.EntityType);
                                }
                                else
                                {
                                    aviable = true;
                                }
                            }
                            else
                            {
                                aviable = false;
                            }
                        }
                        else
                        {
                            aviable = false;
                        }
                    }
                    else
                    {
                        aviable = false;
                    }
                }
                else
                {
                    aviable = false;
                }
            }
            else
            {
                aviable = false;
            }

            // The stored value and the signal change together, so listeners see each transition
            // once unless force is set.
            if (aviable != _aviability[def.EntityType] || force)
            {
                _aviability[def.EntityType] = aviable;
                _signalBus.Fire(new BuildingAviabilityChangedSignal()
                {
                    Aviable = aviable,
                    EntityType = def.EntityType
                });
            }
        }

        /// <summary>
        /// Any slot change can make a price affordable or unaffordable, so every definition is
        /// rechecked.
        /// </summary>
        private void OnInventorySlotChanged(InventorySlotChangedSignal signal)
        {
            foreach (BuildingConfiguration.BuildingDef buildingConfigurationBuildingDef in _allDefinitions)
            {
                UpdateAviability(buildingConfigurationBuildingDef);
            }
        }

        private void OnChildCountUpdated(ChildCountUpdatedSignal signal)
        {
            // Only the type whose count changed is rechecked; types without a definition are
            // ignored.
            BuildingConfiguration.BuildingDef def = _buildingConfiguration.GetBuildingDefinition(signal.EntityType);
            if (def == null)
                return;
            UpdateAviability(def);
        }
    }
}
