/*
 * Hands out an IChestController through a single getter.
 */
namespace Game.UI.Windows.ChestWindow
{
    public interface IChestControllerProvider
    {
        IChestController GetController();
    }
}
