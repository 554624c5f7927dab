/*
 * Signal payloads for the building window: a selected definition, a category name, and an empty
 * loaded marker.
 */
namespace Game.UI.Windows.BuildingWindow.Signals
{
    using static Game.Managers.BuildingManager.BuildingConfiguration;

    public class BuildingConfigurationLoadedSignal
    {
    }
    
    public class BuildingItemSelectedSignal { public BuildingDef BuildingDef; }
    
    public class CategorySelectSignal { public string Category; }
}
