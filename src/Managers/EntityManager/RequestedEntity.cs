/*
 * Holds one load request's id, type, stage, async operation, loaded instance and the network
 * messages buffered for replay once it is ready.
 */
using System.Collections.Generic;
using Game.Managers.EntityManager.Entities;
using Game.Managers.EntityManager.Utils;
using ServerDefinitions;

namespace Game.Managers.EntityManager
{
	public class RequestedEntity
	{
		public EntityType EntityType;
		public ulong      Id;

		public AssetLoadAsyncOperation<IEntity> Operation;

		public IEntity RequestResult;
		public RequestStatus      Status;
		
		public List<QueuedNetworkMessage> Messages = new List<QueuedNetworkMessage>();
	}
}
