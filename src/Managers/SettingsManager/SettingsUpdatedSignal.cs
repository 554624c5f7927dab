/*
 * Empty marker signal fired after a setting is saved; carries no data.
 */
namespace Game.Managers.SettingsManager
{
    public class SettingsUpdatedSignal
    {
    }
}
