/*
 * Exposes a chest's contents as an array of inventory slots.
 */
using Game.UI.Windows.InventoryWindow;

namespace Game.UI.Windows.ChestWindow
{
    public interface IChestController
    {
        InventorySlot[] GetItems();
    }
}
