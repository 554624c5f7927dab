/*
 * Plain data holder pairing a count with two entity type values.
 */
using ServerDefinitions;

namespace Game.Managers.ChildManager
{
    public class ChildCountUpdatedSignal
    {
        public int Count;
        public EntityType EntityType;
        public EntityType RealEntityType;
    }
}
