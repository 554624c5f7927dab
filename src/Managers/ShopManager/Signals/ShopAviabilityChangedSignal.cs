/*
 * Payload telling listeners one item became affordable or unaffordable.
 */
using ServerDefinitions;

namespace Game.Managers.ShopManager.Signals
{
    public class ShopAviabilityChangedSignal
    {
        public bool Aviable;
        public ItemType ItemType;
    }
}
