/*
 * Keeps the client's set of live networked entities in step with server messages. ReplicateAdd
 * requests a load through the loader, and RPCs or replication for entities not yet live are
 * buffered there; Tick then finishes loaded entities, replays those buffered messages and
 * registers them. ReplicateRemove sends a live entity to immediate disposal or, when
 * SetRemoveTimeout was called first, to a countdown, and cancels the load otherwise. Friend flags
 * are recomputed from team and child state whenever team signals fire or a parent id arrives.
 * Initialize subscribes every handler; Dispose unsubscribes them and releases all entities.
 */
using System;
using System.Collections.Generic;
using Game.Managers.ChildManager;
using Game.Managers.ConnectionManager;
using Game.Managers.EntityManager.Entities;
using Game.Managers.TeamManager;
using Google.Protobuf.WellKnownTypes;
using ServerDefinitions;
using UnityEngine;
using Zenject;

namespace Game.Managers.EntityManager
{
	public class EntityManager : IInitializable, ITickable, IDisposable
	{
		private readonly ChildManager.ChildManager _childManager;
		private readonly ConnectionManager.ConnectionManager _connectionManager;
		private readonly EntityLoader _entityLoader;
		private readonly MessageCodec _messageCodec;
		private readonly SignalBus _signalBus;
		private readonly TeamManager.TeamManager _teamManager;
		/// <summary>
		/// Fully initialized entities by id; only these receive RPCs and replication directly.
		/// </summary>
		private readonly Dictionary<ulong, IEntity>           _entities           = new Dictionary<ulong, IEntity>();
		/// <summary>
		/// Entities removed without a timeout, waiting to be disposed at most twenty per tick.
		/// </summary>
		private readonly Queue<IEntity>                       _removeQueue        = new Queue<IEntity>();
		/// <summary>
		/// Remaining seconds before disposal, recorded by SetRemoveTimeout while the entity is
		/// live; it only counts down once the entity is in the timeout queue.
		/// </summary>
		private readonly Dictionary<IEntity, float>           _removeTimeout      = new Dictionary<IEntity, float>();
		private readonly List<IEntity>                        _removeTimeoutQueue = new List<IEntity>();
		/// <summary>
		/// Scratch list of expired indices, cleared and refilled each tick.
		/// </summary>
		private readonly List<int>                            _removeTimeoutQueueTmp = new List<int>();

		/// <summary>
		/// Local player's id from the AssignId message; it stays 0 until then, and PlayerEntity,
		/// IsFriend and SetIsLocalPlayer compare against it.
		/// </summary>
		public ulong Id;
		
		public EntityManager(ConnectionManager.ConnectionManager connectionManager, EntityLoader entityLoader,
			MessageCodec messageCodec, SignalBus signalBus, ChildManager.ChildManager childManager, TeamManager.TeamManager teamManager)
		{
			_connectionManager = connectionManager;
			_entityLoader      = entityLoader;
			_messageCodec      = messageCodec;
			_signalBus         = signalBus;
			_childManager      = childManager;
			_teamManager       = teamManager;
		}

		/// <summary>
		/// Null until the entity with the assigned id has finished loading.
		/// </summary>
		public IEntity PlayerEntity
		{
			get
			{
				if (_entities.TryGetValue(Id, out var result))
				{
					return result;
				}

				return null;
			}
		}

		/// <summary>
		/// Unsubscribes handlers, then disposes every live, queued and counting-down entity and
		/// clears the loader, which cancels or disposes pending loads.
		/// </summary>
		public void Dispose()
		{
			_connectionManager.UnlistenMessage(MessageType.AssignId, OnAssignId);
			_connectionManager.UnlistenMessage(MessageType.ReplicateAdd, OnReplicateAdd);
			_connectionManager.UnlistenMessage(MessageType.ReplicateUpdate, ReplicateUpdate);
			_connectionManager.UnlistenMessage(MessageType.ReplicateRemove, OnReplicateRemove);
			_connectionManager.UnlistenMessage(MessageType.RPCPlayerAttack, OnRPCPlayerAttack);
			_connectionManager.UnlistenMessage(MessageType.RPCPlayerInteract, OnRPCPlayerInteract);
			_connectionManager.UnlistenMessage(MessageType.RPCDamageReceive, OnRPCDamageReceive);
			_connectionManager.UnlistenMessage(MessageType.RPCRepairReceive, OnRPCRepairReceive);
			_connectionManager.UnlistenMessage(MessageType.RPCObjectWillBeRemoved, OnRPCObjectWillBeRemoved);
			_connectionManager.UnlistenMessage(MessageType.RPCObjectDeath, OnRPCObjectDeath);
			_connectionManager.UnlistenMessage(MessageType.RPCPlayerStartSpraying, OnRPCPlayerStartSpraying);
			_connectionManager.UnlistenMessage(MessageType.RPCPlayerStopSpraying, OnRPCPlayerStopSpraying);
			_connectionManager.UnlistenMessage(MessageType.RPCHealReceive, OnRPCHealReceive);
			_connectionManager.UnlistenMessage(MessageType.RPCAOEHeal, OnRPCHeal);
			_connectionManager.UnlistenMessage(MessageType.RPCEntityTeleported, OnRPCTeleported);
			_connectionManager.UnlistenMessage(MessageType.RPCSwitchMovementState, OnRPCSwitchMovementState);
			
			_signalBus?.TryUnsubscribe<TeamChangedSignal>(OnTeamChanged);
			_signalBus?.TryUnsubscribe<TeamMembersChangedSignal>(OnTeamMembersChanged);
			_signalBus?.TryUnsubscribe<ChildCountUpdatedSignal>(OnChildCountUpdated);
			
			foreach (var entity in _entities)
			{
				_entityLoader.Dispose(entity.Value);
			}

			_removeTimeout.Clear();
			_entities.Clear();
			_entityLoader.Clear();
			
			while (_removeQueue.Count > 0)
			{
				_entityLoader.Dispose(_removeQueue.Dequeue());
			}
			
			foreach (var entity in _removeTimeoutQueue)
			{
				_entityLoader.Dispose(entity);
			}
			
			_removeTimeoutQueue.Clear();
		}

		public void Initialize()
		{
			_connectionManager.ListenMessage(MessageType.AssignId, OnAssignId);
			_connectionManager.ListenMessage(MessageType.ReplicateAdd, OnReplicateAdd);
			_connectionManager.ListenMessage(MessageType.ReplicateUpdate, ReplicateUpdate);
			_connectionManager.ListenMessage(MessageType.ReplicateRemove, OnReplicateRemove);
			_connectionManager.ListenMessage(MessageType.RPCPlayerAttack, OnRPCPlayerAttack);
			_connectionManager.ListenMessage(MessageType.RPCPlayerInteract, OnRPCPlayerInteract);
			_connectionManager.ListenMessage(MessageType.RPCDamageReceive, OnRPCDamageReceive);
			_connectionManager.ListenMessage(MessageType.RPCRepairReceive, OnRPCRepairReceive);
			_connectionManager.ListenMessage(MessageType.RPCObjectWillBeRemoved, OnRPCObjectWillBeRemoved);
			_connectionManager.ListenMessage(MessageType.RPCObjectDeath, OnRPCObjectDeath);
			_connectionManager.ListenMessage(MessageType.RPCPlayerStartSpraying, OnRPCPlayerStartSpraying);
			_connectionManager.ListenMessage(MessageType.RPCPlayerStopSpraying, OnRPCPlayerStopSpraying);
			_connectionManager.ListenMessage(MessageType.RPCHealReceive, OnRPCHealReceive);
			_connectionManager.ListenMessage(MessageType.RPCAOEHeal, OnRPCHeal);
			_connectionManager.ListenMessage(MessageType.RPCEntityTeleported, OnRPCTeleported);
			_connectionManager.ListenMessage(MessageType.RPCSwitchMovementState, OnRPCSwitchMovementState);
			
			_signalBus.Subscribe<TeamChangedSignal>(OnTeamChanged);
			_signalBus.Subscribe<TeamMembersChangedSignal>(OnTeamMembersChanged);
			_signalBus.Subscribe<ChildCountUpdatedSignal>(OnChildCountUpdated);
		}

		/// <summary>
		/// Same pattern as the other RPC handlers: deliver to a live entity, otherwise buffer with
		/// the loader for replay after loading; dropped if the id was never requested.
		/// </summary>
		private void OnRPCTeleported(NetworkMessage obj)
		{
			var data = (RPCEntityTeleported) obj.Content;
			if (_entities.TryGetValue(data.Id, out var entity))
			{
				entity.ProcessRPC(obj);
			}
			else
			{
				_entityLoader.QueueMessage(data.Id, new QueuedNetworkMessage {RPC = obj});
			}
		}

		private void OnRPCSwitchMovementState(NetworkMessage obj)
		{
			var data = (RPCSwitchMovementState) obj.Content;
			if (_entities.TryGetValue(data.Id, out var entity))
			{
				entity.ProcessRPC(obj);
			}
			else
			{
				_entityLoader.QueueMessage(data.Id, new QueuedNetworkMessage {RPC = obj});
			}
		}

		public void Tick()
		{
			// Inserting each index at the front leaves expired indices in descending order, so
			// RemoveAt below doesn't shift ones still pending. With a 1.5 s timeout and 0.5 s
			// frames the value reads 1.0, 0.5, 0.0, then -0.5, so the entity is disposed on the
			// fourth tick.
			_removeTimeoutQueueTmp.Clear();
			for (var index = 0; index < _removeTimeoutQueue.Count; index++)
			{
				_removeTimeout[_removeTimeoutQueue[index]] -= Time.deltaTime;
				if (_removeTimeout[_removeTimeoutQueue[index]] < 0)
				{
					_removeTimeoutQueueTmp.Insert(0, index);
				}
			}

			foreach (var t in _removeTimeoutQueueTmp)
			{
				var entity = _removeTimeoutQueue[t];
				_entityLoader.Dispose(entity);
				_removeTimeoutQueue.RemoveAt(t);
				_removeTimeout.Remove(entity);
			}

			int i;
			// Finishes at most six loaded entities per tick: set id and local flag, replay
			// buffered messages in arrival order, compute the friend flag, then register it.
			for (i = 0; i < 6 && _entityLoader.HasReadyEntity(); i++)
			{
				var requestedEntity = _entityLoader.GetNextReadyEntity();
				var entity          = requestedEntity.RequestResult;
				entity.Reinitialize(requestedEntity.Id);
				entity.SetIsLocalPlayer(Id == requestedEntity.Id);
				foreach (var message in requestedEntity.Messages)
				{
					if (message.RPC != null)
					{
						entity.ProcessRPC(message.RPC);
					}
					else if (message.Replication != null)
					{
						var content              = message.Replication;
						var processFriendChanged = false;
						// The parent id is set before the replication is applied and friend flags
						// of live entities are recomputed after; the new entity isn't registered
						// yet, so its own flag is set below.
						if (content.MessageType == MessageType.ChildComponentRepl)
						{
							var data = (ChildComponentRepl) content.Content;
							if (data.ParentId != null)
							{
								entity.SetParentId(data.ParentId.Value);
								processFriendChanged = true;
							}
						}

						entity.ProcessReplication(message.Replication);

						if (processFriendChanged)
						{
							OnFriendStatusChanged();
						}
					}
				}

				entity.SetIsFriend(IsFriend(entity.GetId(), entity.GetParentId()));
				entity.OnInitialized();
				
				// Add throws if the id is already live; OnReplicateAdd removes any existing
				// instance before requesting a new one.
				_entities.Add(requestedEntity.Id, entity);
			}

			// Disposal of untimed removals is throttled to twenty entities per tick.
			for (i = 0; _removeQueue.Count > 0 && i < 20; i++)
			{
				_entityLoader.Dispose(_removeQueue.Dequeue());
			}
		}

		private void OnRPCHeal(NetworkMessage obj)
		{
			var data = (RPCAOEHeal) obj.Content;
			if (_entities.TryGetValue(data.Id, out var entity))
			{
				entity.ProcessRPC(obj);
			}
			else
			{
				_entityLoader.QueueMessage(data.Id, new QueuedNetworkMessage {RPC = obj});
			}
		}
		
		private void OnRPCHealReceive(NetworkMessage obj)
		{
			var data = (RPCHealReceive) obj.Content;
			if (_entities.TryGetValue(data.Id, out var entity))
			{
				entity.ProcessRPC(obj);
			}
			else
			{
				_entityLoader.QueueMessage(data.Id, new QueuedNetworkMessage {RPC = obj});
			}
		}

		private void OnChildCountUpdated()
		{
			OnFriendStatusChanged();
		}

		private void OnTeamMembersChanged()
		{
			OnFriendStatusChanged();
		}

		private void OnTeamChanged()
		{
			OnFriendStatusChanged();
		}

		/// <summary>
		/// Recomputes the friend flag of every live entity; called on team, membership, child count
		/// and parent id changes.
		/// </summary>
		private void OnFriendStatusChanged()
		{
			foreach (var entity in _entities)
			{
				entity.Value.SetIsFriend(IsFriend(entity.Value.GetId(), entity.Value.GetParentId()));
			}
		}

		/// <summary>
		/// Friendly when it is the local player, one of its children per the child manager, or when
		/// the entity or its parent is in the local team.
		/// </summary>
		public bool IsFriend(ulong id, ulong parentId)
		{
			return Id == id || _childManager.HasChild(id) || _teamManager.IsInMyTeam(id) ||  _teamManager.IsInMyTeam(parentId);
		}

		private void OnRPCPlayerStopSpraying(NetworkMessage obj)
		{
			var data = (RPCPlayerStopSpraying) obj.Content;
			if (_entities.TryGetValue(data.Id, out var entity))
			{
				entity.ProcessRPC(obj);
			}
			else
			{
				_entityLoader.QueueMessage(data.Id, new QueuedNetworkMessage {RPC = obj});
			}
		}
		
		private void OnRPCPlayerStartSpraying(NetworkMessage obj)
		{
			var data = (RPCPlayerStartSpraying) obj.Content;
			if (_entities.TryGetValue(data.Id, out var entity))
			{
				entity.ProcessRPC(obj);
			}
			else
			{
				_entityLoader.QueueMessage(data.Id, new QueuedNetworkMessage {RPC = obj});
			}
		}

		/// <summary>
		/// Repair and damage are routed by the receiver in To rather than by an Id field.
		/// </summary>
		private void OnRPCRepairReceive(NetworkMessage obj)
		{
			var data = (RPCRepairReceive) obj.Content;
			if (_entities.TryGetValue(data.To, out var entity))
			{
				entity.ProcessRPC(obj);
			}
			else
			{
				_entityLoader.QueueMessage(data.To, new QueuedNetworkMessage {RPC = obj});
			}
		}

		private void OnRPCObjectDeath(NetworkMessage obj)
		{
			var data = (RPCObjectDeath) obj.Content;
			if (_entities.TryGetValue(data.Id, out var entity))
			{
				entity.ProcessRPC(obj);
			}
			else
			{
				_entityLoader.QueueMessage(data.Id, new QueuedNetworkMessage {RPC = obj});
			}
		}
		
		public IEnumerable<IEntity> EnumerateEntities()
		{
			return _entities.Values;
		}

		private void OnRPCObjectWillBeRemoved(NetworkMessage obj)
		{
			var data = (RPCObjectWillBeRemoved) obj.Content;
			if (_entities.TryGetValue(data.Id, out var entity))
			{
				entity.ProcessRPC(obj);
			}
			else
			{
				_entityLoader.QueueMessage(data.Id, new QueuedNetworkMessage {RPC = obj});
			}
		}

		private void OnRPCDamageReceive(NetworkMessage obj)
		{
			var data = (RPCDamageReceive) obj.Content;
			if (_entities.TryGetValue(data.To, out var entity))
			{
				entity.ProcessRPC(obj);
			}
			else
			{
				_entityLoader.QueueMessage(data.To, new QueuedNetworkMessage {RPC = obj});
			}
		}

		private void OnRPCPlayerAttack(NetworkMessage obj)
		{
			var data = (RPCPlayerAttack) obj.Content;
			if (_entities.TryGetValue(data.Id, out var entity))
			{
				entity.ProcessRPC(obj);
			}
			else
			{
				_entityLoader.QueueMessage(data.Id, new QueuedNetworkMessage {RPC = obj});
			}
		}

		private void OnRPCPlayerInteract(NetworkMessage obj)
		{
			var data = (RPCPlayerInteract) obj.Content;
			if (_entities.TryGetValue(data.Id, out var entity))
			{
				entity.ProcessRPC(obj);
			}
			else
			{
				_entityLoader.QueueMessage(data.Id, new QueuedNetworkMessage {RPC = obj});
			}
		}

		/// <summary>
		/// A new id resets the session: everything live, queued, loading or counting down is
		/// disposed, as in Dispose but with handlers kept subscribed.
		/// </summary>
		private void OnAssignId(NetworkMessage obj)
		{
			Id = ((AssignId) obj.Content).Id;

			foreach (var entity in _entities)
			{
				_entityLoader.Dispose(entity.Value);
			}

			_removeTimeout.Clear();
			_entities.Clear();
			_entityLoader.Clear();
			
			while (_removeQueue.Count > 0)
			{
				_entityLoader.Dispose(_removeQueue.Dequeue());
			}
			
			foreach (var entity in _removeTimeoutQueue)
			{
				_entityLoader.Dispose(entity);
			}
			
			_removeTimeoutQueue.Clear();
		}

		/// <summary>
		/// Each message body is decoded on its own; for an entity still loading, the decoded
		/// messages are buffered for replay in Tick.
		/// </summary>
		private void ReplicateUpdate(NetworkMessage obj)
		{
			var data = (ReplicateUpdate) obj.Content;
			if (_entities.TryGetValue(data.Id, out var entity))
			{
				foreach (var message in data.Messages)
				{
					var msg = _messageCodec.Decode(message.Msg.ToByteArray());
					
					bool processFriendChanged = false;
					if (msg.MessageType == MessageType.ChildComponentRepl)
					{
						var childData = (ChildComponentRepl) msg.Content;
						if (childData.ParentId != null)
						{
							entity.SetParentId(childData.ParentId.Value);
							processFriendChanged = true;
						}
					}
					entity.ProcessReplication(msg);
					if (processFriendChanged)
					{
						OnFriendStatusChanged();
					}
				}
			}
			else
			{
				foreach (var message in data.Messages)
				{
					_entityLoader.QueueMessage(data.Id, new QueuedNetworkMessage {Replication = _messageCodec.Decode(message.Msg.ToByteArray())});
				}
			}
		}

		/// <summary>
		/// The signal fires for any id, but a timeout is only recorded for a live entity; its
		/// countdown starts when ReplicateRemove moves it into the timeout queue.
		/// </summary>
		public void SetRemoveTimeout(ulong id, float timeout)
		{
			_signalBus.Fire(new EntityWillBeRemovedSignal {Id = id});
			if (_entities.ContainsKey(id))
			{
				_removeTimeout[_entities[id]] = timeout;
			}
		}

		/// <summary>
		/// A live entity leaves the dictionary at once and goes to timed or immediate disposal; an
		/// id that isn't live is cancelled in the loader at whatever stage it is.
		/// </summary>
		private void OnReplicateRemove(NetworkMessage obj)
		{
			var data = (ReplicateRemove) obj.Content;
			if (_entities.TryGetValue(data.Id, out var entity))
			{
				if (_removeTimeout.ContainsKey(_entities[data.Id]))
				{
					_removeTimeoutQueue.Add(_entities[data.Id]);
				}
				else
				{
					_removeQueue.Enqueue(entity);
				}
				
				_entities.Remove(data.Id);
			}
			else
			{
				_entityLoader.Cancel(data.Id);
			}
		}

		/// <summary>
		/// A re-add replaces an existing instance: the old one goes to timed removal or is disposed
		/// now, then a fresh load of the given type is requested with its initial replication
		/// messages buffered.
		/// </summary>
		private void OnReplicateAdd(NetworkMessage obj)
		{
			var data = (ReplicateAdd) obj.Content;

			if (_entities.TryGetValue(data.Id, out var entity))
			{
				if (_removeTimeout.ContainsKey(_entities[data.Id]))
				{
					_removeTimeoutQueue.Add(_entities[data.Id]);
				}
				else
				{
					_entityLoader.Dispose(entity);
				}
				_entities.Remove(data.Id);
			}
			
			_entityLoader.Request(data.Id, (EntityType) data.Type);
			foreach (var replAddMessage in data.Messages)
			{
				_entityLoader.QueueMessage(data.Id, new QueuedNetworkMessage {Replication = _messageCodec.Decode(replAddMessage.Msg.ToByteArray())});
			}
		}

		/// <summary>
		/// Returns null while the entity is still loading or after removal.
		/// </summary>
		public IEntity GetById(ulong id)
		{
			if (_entities.TryGetValue(id, out var entity))
			{
				return entity;
			}

			return null;
		}

		public bool ContainsId(ulong targetId)
		{
			return _entities.ContainsKey(targetId);
		}
	}
}
