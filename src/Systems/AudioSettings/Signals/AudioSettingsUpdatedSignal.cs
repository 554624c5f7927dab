/*
 * Snapshot of all four audio settings, sent at startup and after each change.
 */
namespace Game.Systems.AudioSettings.Signals
{
    public class AudioSettingsUpdatedSignal
    {
        public bool MusicEnabled;
        public bool SoundEnabled;
        public float SoundVolume;
        public float MusicVolume;
    }
}
