/*
 * Empty signal fired after the shop configuration has been rebuilt.
 */
namespace Game.Managers.ShopManager.Signals
{
    public class ShopConfigurationLoadedSignal
    {
    }
}
