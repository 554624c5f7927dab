/*
 * Carries no data; it is fired after CraftConfiguration finishes reloading from server data.
 */
namespace Game.Managers.CraftManager.Signals
{
    public class CraftConfigurationLoadedSignal
    {
    }
}
