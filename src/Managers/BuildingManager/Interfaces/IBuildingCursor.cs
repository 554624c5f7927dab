/*
 * Placement cursor contract: Show begins with a building definition, Cancel aborts, and completion
 * or cancellation is raised as events carrying a definition.
 */
using System;
using ServerDefinitions;

namespace Game.Managers.BuildingManager.Interfaces
{
    public interface IBuildingCursor
    {
        event Action<BuildingConfiguration.BuildingDef> BuildingComplete;
        event Action<BuildingConfiguration.BuildingDef> BuildingCancelled;
        bool IsShowing();
        void Cancel();
        void Show(BuildingConfiguration.BuildingDef def);
        BuildingConfiguration.BuildingDef GetBuildingType();
    }
}
