/*
 * Holds an RPC message and a replication message side by side.
 */
using ServerDefinitions;

namespace Game.Managers.EntityManager
{
    public struct QueuedMessage
    {
        public NetworkMessage RPC;
        public NetworkMessage Replication;
    }
}
