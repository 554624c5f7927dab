/*
 * Same two-field layout as QueuedMessage: one RPC and one replication message.
 */
using ServerDefinitions;

namespace Game.Managers.EntityManager
{
    public struct QueuedNetworkMessage
    {
        public NetworkMessage RPC;
        public NetworkMessage Replication;
    }
}
