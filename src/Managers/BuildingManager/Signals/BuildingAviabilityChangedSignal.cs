/*
 * Signal payload telling whether an entity type became available or unavailable.
 */
using ServerDefinitions;

namespace Game.Managers.BuildingManager.Signals
{
    public class BuildingAviabilityChangedSignal
    {
        public bool Aviable;
        public EntityType EntityType;
    }
}
