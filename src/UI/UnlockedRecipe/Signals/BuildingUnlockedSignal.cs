/*
 * Signal data carrying the building type that has just become available.
 */
namespace Game.UI.UnlockedRecipe.Signals
{
	public class BuildingUnlockedSignal
	{
		public ServerDefinitions.EntityType BuildingUnlocked;
	}
}
