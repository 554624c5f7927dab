/*
 * Counts the player's child entities by type from server replication messages, plus scaffolds
 * registered locally under the type they stand for. _childs groups children by type, _childsIds
 * indexes them by id, _scaffolds lists scaffold ids per target type, and _scaffoldToEntityTypes
 * maps each scaffold back to its type. Each add, removal and scaffold registration fires
 * ChildCountUpdatedSignal with a recomputed count. A player despawn clears all four maps and fires
 * ChildCountResetSignal. A scaffold can be registered only after its id has been replicated as a
 * child, and removing that child also drops it from the scaffold maps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ServerDefinitions;
using UnityEngine;
using Zenject;

namespace Game.Managers.ChildManager
{
    public class ChildManager : IInitializable, IDisposable
    {
        private readonly ConnectionManager.ConnectionManager _connectionManager;
        /// <summary>
        /// Lists stay in the dictionary after they empty, so a type with no children may have an
        /// empty list instead of no entry.
        /// </summary>
        private readonly Dictionary<EntityType, List<Child>> _childs = new Dictionary<EntityType, List<Child>>();
        /// <summary>
        /// Holds the same Child values as _childs, keyed by id; adds and removals keep both in
        /// step.
        /// </summary>
        private readonly Dictionary<ulong, Child> _childsIds = new Dictionary<ulong, Child>();
        private readonly SignalBus _signalBus;
        private readonly Dictionary<EntityType, List<ulong>> _scaffolds = new Dictionary<EntityType, List<ulong>>();

        private readonly Dictionary<ulong, EntityType>
            _scaffoldToEntityTypes = new Dictionary<ulong, EntityType>();

        /// <summary>
        /// Limits the Heartstone diagnostic to one report for the lifetime of this instance.
        /// </summary>
        private bool _isHearstoneExceptionSended;

        public ChildManager(ConnectionManager.ConnectionManager connectionManager, SignalBus signalBus)
        {
            _connectionManager = connectionManager;
            _signalBus = signalBus;
        }

        public void Dispose()
        {
            _connectionManager.UnlistenMessage(MessageType.PlayerDespawn, OnPlayerDespawn);
            _connectionManager.UnlistenMessage(MessageType.ReplicateChildAdded, OnChildAdded);
            _connectionManager.UnlistenMessage(MessageType.ReplicateChildRemoved, OnChildRemoved);
        }

        public void Initialize()
        {
            _connectionManager.ListenMessage(MessageType.PlayerDespawn, OnPlayerDespawn);
            _connectionManager.ListenMessage(MessageType.ReplicateChildAdded, OnChildAdded);
            _connectionManager.ListenMessage(MessageType.ReplicateChildRemoved, OnChildRemoved);
        }

        /// <summary>
        /// Adds the real children of a type and, unless excluded, the scaffolds registered for it.
        /// Two walls and one wall scaffold give 3, or 2 with includeScaffold false. Unknown types
        /// count 0.
        /// </summary>
        public int GetChildCount(EntityType ty, bool includeScaffold = true)
        {
            var result = 0;
            if (_childs.TryGetValue(ty, out var children))
            {
                result = children.Count;
            }

            if (includeScaffold)
            {
                if (_scaffolds.TryGetValue(ty, out var list))
                {
                    result += list.Count;
                }
            }
            
            // More than one Heartstone, scaffolds included, logs a breakdown and an exception
            // once, but the count is still returned unchanged.
            if (ty == EntityType.Heartstone && result > 1 && !_isHearstoneExceptionSended)
            {
                var sb = new StringBuilder();
                sb.Append("HEARTSTONE BUG");
                if (_childs.TryGetValue(ty, out var childs))
                {
                    sb.Append($"_childs: {childs.Count()}");
                }

                if (_scaffolds.TryGetValue(ty, out var scaffolds))
                {
                    sb.Append($"_scaffolds: {scaffolds.Count()}");
                }

                sb.Append($"Total count: {result}");
                Debug.Log(sb);
                Debug.LogException(new Exception("Heartstone Count Bug"));
                _isHearstoneExceptionSended = true;
            }

            return result;
        }

        public bool HasChild(ulong id)
        {
            return _childsIds.ContainsKey(id);
        }

        private void OnChildRemoved(NetworkMessage obj)
        {
            var content = (ReplicateChildRemoved) obj.Content;
            // Removal of an id that was never added is ignored and fires no signal.
            if (_childsIds.ContainsKey(content.Id))
            {
                var child = _childsIds[content.Id];
                _childsIds.Remove(child.Id);
                if (_childs.ContainsKey(child.Type))
                {
                    // Child is a struct, so Remove finds the entry whose Type and Id fields are
                    // equal.
                    _childs[child.Type].Remove(child);
                }

                // If the child was a registered scaffold, its target type loses one. A signal for
                // that type fires first, carrying the child's own type as RealEntityType.
                if (_scaffoldToEntityTypes.ContainsKey(child.Id))
                {
                    var scaffoldType = _scaffoldToEntityTypes[child.Id];
                    _scaffolds[scaffoldType].Remove(child.Id);
                    _scaffoldToEntityTypes.Remove(child.Id);
                    _signalBus.Fire(new ChildCountUpdatedSignal
                    {
                        Count = GetChildCount(scaffoldType),
                        EntityType = scaffoldType,
                        RealEntityType = child.Type
                    });
                }

                _signalBus.Fire(new ChildCountUpdatedSignal
                {
                    Count = GetChildCount(child.Type),
                    EntityType = child.Type,
                    RealEntityType = child.Type
                });
            }
        }

        private void OnChildAdded(NetworkMessage obj)
        {
            var content = (ReplicateChildAdded) obj.Content;
            var child = new Child
            {
                Type = (EntityType) content.Ty,
                Id = content.Id
            };
            if (!_childs.ContainsKey(child.Type))
            {
                _childs.Add(child.Type, new List<Child>());
            }

            // A repeated id makes Dictionary.Add throw before the type list changes, so neither
            // map gets a second copy and no signal fires.
            _childsIds.Add(child.Id, child);
            _childs[child.Type].Add(child);
            _signalBus.Fire(new ChildCountUpdatedSignal
            {
                Count = GetChildCount(child.Type),
                EntityType = child.Type,
                RealEntityType = child.Type
            });
        }

        private void OnPlayerDespawn(NetworkMessage obj)
        {
            // All four maps are wiped together, so every count restarts at zero.
            _childs.Clear();
            _childsIds.Clear();
            _scaffolds.Clear();
            _scaffoldToEntityTypes.Clear();
            _signalBus.Fire<ChildCountResetSignal>();
        }

        public void RegisterScaffold(ulong scaffoldId, EntityType entityType)
        {
            // Ids the server has not replicated as children are ignored without logging or
            // signalling.
            if (_childsIds.ContainsKey(scaffoldId))
            {
                if (!_scaffolds.ContainsKey(entityType))
                {
                    _scaffolds.Add(entityType, new List<ulong>());
                }

                // A duplicate is logged and kept as a single entry in the list.
                if (_scaffolds[entityType].IndexOf(scaffoldId) < 0)
                {
                    _scaffolds[entityType].Add(scaffoldId);
                }
                else
                {
                    Debug.LogError("Duplicate entity id in scaffold list.");
                }

                if (!_scaffoldToEntityTypes.ContainsKey(scaffoldId))
                {
                    _scaffoldToEntityTypes.Add(scaffoldId, entityType);
                }
                else
                {
                    Debug.LogError("Duplicate entity id in scaffold dict.");
                    // A duplicate registration keeps the latest type in this map.
                    _scaffoldToEntityTypes[scaffoldId] = entityType;
                }

                // RealEntityType is Scaffold so listeners can tell this update came from a
                // scaffold registration.
                _signalBus.Fire(new ChildCountUpdatedSignal
                {
                    Count = GetChildCount(entityType),
                    EntityType = entityType,
                    RealEntityType = EntityType.Scaffold
                });
            }
        }

        public struct Child
        {
            public EntityType Type;
            public ulong Id;
        }
    }
}
