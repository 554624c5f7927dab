/*
 * Reports an item's new craft availability; also re-sent after each server unlock.
 */
namespace Game.Managers.CraftManager.Signals
{
    public class CraftAviabilityChangedSignal
    {
        public bool                       Aviable;
        public ServerDefinitions.ItemType ItemType;
    }
}
