/*
 * Signal with no data, fired each time a localization asset is selected.
 */
namespace Game.Systems.LocalizationSystem
{
    public class LocalizationChangedSignal
    {
        
    }
}
