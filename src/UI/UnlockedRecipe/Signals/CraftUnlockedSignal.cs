/*
 * Signal data carrying the item type that has just become craftable.
 */
namespace Game.UI.UnlockedRecipe.Signals
{
	public class CraftUnlockedSignal
	{
		public ServerDefinitions.ItemType ItemUnlocked;
	}
}
