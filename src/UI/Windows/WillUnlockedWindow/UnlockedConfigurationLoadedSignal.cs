/*
 * Empty marker signal, fired after the unlocked definitions have been reloaded.
 */
namespace Game.UI.Windows.WillUnlockedWindow
{
    public class UnlockedConfigurationLoadedSignal
    {
    }
}
