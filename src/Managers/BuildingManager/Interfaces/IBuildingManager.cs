/*
 * Building rules: whether a definition is hidden, whether building is allowed by entity type or by
 * definition, and a start request returning a bool.
 */
using ServerDefinitions;

namespace Game.Managers.BuildingManager.Interfaces
{
    public interface IBuildingManager
    {
        bool IsHidden(BuildingConfiguration.BuildingDef def);
        bool IsCanBuild(EntityType entityType);
        bool IsCanBuild(BuildingConfiguration.BuildingDef buildingDef);
        bool RequestStartBuilding(BuildingConfiguration.BuildingDef buildingDef);
    }
}
