/*
 * Loads entity instances asynchronously through the entity provider and hands them out in request
 * order. Each request moves from the requested list to the loading list to the ready list, while
 * the dictionary indexes it by id at every stage so status lookups, cancellation and message
 * buffering can find it. Tick advances loads, Request and Cancel add and withdraw requests, and
 * GetNextReadyEntity passes a finished instance and its buffered messages to the caller, after
 * which the loader forgets the id.
 */
using System.Collections.Generic;
using Game.Managers.EntityManager.Entities;
using Game.Managers.EntityManager.Utils;
using ServerDefinitions;
using Zenject;

namespace Game.Managers.EntityManager
{
	public class EntityLoader : ITickable
	{
		private readonly IEntityProvider _entityProvider;

		/// <summary>
		/// Every request the loader still owns, at any stage; an id leaves when it is cancelled or
		/// handed out by GetNextReadyEntity.
		/// </summary>
		private readonly Dictionary<ulong, RequestedEntity> _allEntities        = new Dictionary<ulong, RequestedEntity>();
		private readonly List<RequestedEntity> _loadingEntities     = new List<RequestedEntity>();
		private readonly List<RequestedEntity> _readyEntities       = new List<RequestedEntity>();
		private readonly List<RequestedEntity> _requestedEntities   = new List<RequestedEntity>();

		public EntityLoader(IEntityProvider entityProvider)
		{
			_entityProvider = entityProvider;
		}

		public void Tick()
		{
			if (_loadingEntities.Count > 0)
			{
				var removed = new List<int>();
				for (var i = 0; i < _loadingEntities.Count; i++)
				{
					if (_loadingEntities[i].Operation.IsDone)
					{
						_loadingEntities[i].RequestResult = _loadingEntities[i].Operation.Asset;
						_loadingEntities[i].Status = RequestStatus.Ready;

						_readyEntities.Add(_loadingEntities[i]);
						removed.Add(i);
					}
				}

				// Indices were collected in ascending order, so removing from the back keeps the
				// earlier ones valid; for [1, 3], removing 1 first would shift the old index 3 to
				// 2.
				for (var i = removed.Count - 1; i >= 0; i--)
				{
					_loadingEntities.RemoveAt(removed[i]);
				}
			}

			if (_requestedEntities.Count > 0)
			{
				// Starts at most six new loads per tick, oldest request first; the rest wait for
				// later ticks.
				for (var i = 0; _requestedEntities.Count > 0 && i < 6; i++)
				{
					_loadingEntities.Add(_requestedEntities[0]);
					
					_requestedEntities[0].Status    = RequestStatus.Loading;
					_requestedEntities[0].Operation = _entityProvider.LoadEntityAsync(_requestedEntities[0].EntityType);
					
					_requestedEntities.RemoveAt(0);
				}
			}
		}

		private RequestStatus GetStatus(ulong id)
		{
			if (_allEntities.TryGetValue(id, out var entity))
			{
				return entity.Status;
			}

			return RequestStatus.NotExists;
		}

		public void Request(ulong id, EntityType entityType)
		{
			// Dictionary.Add throws if the id is already tracked at any stage, so an id must be
			// cancelled or collected before it is requested again.
			var requestedEntity = new RequestedEntity
						 {
							 Id         = id,
							 EntityType = entityType,
							 Status     = RequestStatus.Requested,
							 Operation  = null
						 };

			_allEntities.Add(id, requestedEntity);
			
			_requestedEntities.Add(requestedEntity);
		}

		public void Cancel(ulong id)
		{
			var status = GetStatus(id);
			
			switch (status)
			{
				case RequestStatus.Requested:
					for (var i = 0; i < _requestedEntities.Count; i++)
					{
						if (_requestedEntities[i].Id == id)
						{
							_requestedEntities.RemoveAt(i);
							break;
						}
					}
					break;
				case RequestStatus.Loading:
					for (var i = 0; i < _loadingEntities.Count; i++)
					{
						var entity = _loadingEntities[i];
						if (entity.Id == id)
						{
							// The operation may have finished since the last Tick, in which case
							// its asset exists and is returned to the provider instead of
							// cancelled.
							if (entity.Operation.IsDone)
							{
								Dispose(entity.Operation.Asset);
							}
							else
							{
								entity.Operation.Cancel();
							}

							_loadingEntities.RemoveAt(i);
							break;
						}
					}
					break;
				case RequestStatus.Ready:
					for (var i = 0; i < _readyEntities.Count; i++)
					{
						var entity = _readyEntities[i];
						if (entity.Id == id)
						{
							Dispose(entity.RequestResult);

							_readyEntities.RemoveAt(i);
							break;
						}
					}
					break;
				case RequestStatus.NotExists:
					break;
			}
			
			// Runs for every status, so afterwards the id is unknown and later QueueMessage calls
			// for it are ignored.
			_allEntities.Remove(id);
		}

		public void Clear()
		{
			_allEntities.Clear();
			_requestedEntities.Clear();
			
			foreach (var entity in _loadingEntities)
			{
				if (entity.Operation.IsDone)
				{
					Dispose(entity.Operation.Asset);
				}
				else
				{
					entity.Operation.Cancel();
				}
			}
			_loadingEntities.Clear();
			
			foreach (var entity in _readyEntities)
			{
				Dispose(entity.RequestResult);
			}
			_readyEntities.Clear();
		}

		public void QueueMessage(ulong id, QueuedNetworkMessage message)
		{
			// Messages for ids not tracked here are dropped.
			if (_allEntities.TryGetValue(id, out var entity))
			{
				entity.Messages.Add(message);
			}
		}

		/// <summary>
		/// Returns the oldest ready request, or null if none; the id is dropped from tracking, so
		/// the caller now owns the instance and its buffered messages.
		/// </summary>
		public RequestedEntity GetNextReadyEntity()
		{
			if (_readyEntities.Count > 0)
			{
				var result = _readyEntities[0];
				_readyEntities.RemoveAt(0);
				
				_allEntities.Remove(result.Id);
				
				return result;
			}

			return null;
		}

		public void Dispose(IEntity entity)
		{
			_entityProvider.Dispose(entity);
		}

		public bool HasReadyEntity()
		{
			return _readyEntities.Count > 0;
		}
	}
}
