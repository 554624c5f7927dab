/*
 * Holds the sound and music on/off flags and volumes, loads them from the active save storage and
 * broadcasts every change. Zenject calls Initialize after construction; it reads the stored values
 * and fires the first AudioSettingsUpdatedSignal. Each setter then updates its field, writes to
 * storage, saves and fires the signal again with all four values. The getters return the cached
 * fields without touching storage.
 */
using Game.Managers.ConnectionManager;
using Game.Managers.EntityManager.Entities;
using Game.Managers.SaveManager.Interfaces;
using Game.Systems.AudioSettings.Signals;
using ServerDefinitions;
using Zenject;

namespace Game.Systems.AudioSettings
{
    public class AudioSettings : IInitializable
    {
        private readonly ISaveManager     _saveManager;
        private readonly SignalBus        _signalBus;
        private          bool             _musicEnabled;
        private          bool             _soundEnabled;
        private          float            _soundVolume;
        private          float            _musicVolume;

        public AudioSettings(ISaveManager saveManager, SignalBus signalBus)
        {
            _saveManager = saveManager;
            _signalBus = signalBus;
        }

        public void Initialize()
        {
            // With no active storage, sound and music start enabled and both volumes start at 0.8.
            _soundEnabled = _saveManager.GetActiveStorage()?.GetSoundEnabled() ?? true;
            _musicEnabled = _saveManager.GetActiveStorage()?.GetMusicEnabled() ?? true;
            _soundVolume = _saveManager.GetActiveStorage()?.GetSoundVolume() ?? 0.8f;
            _musicVolume = _saveManager.GetActiveStorage()?.GetMusicVolume() ?? 0.8f;
            
            // Fires even when nothing was loaded, so listeners get an initial state at startup.
            SettingsUpdated();
        }

        private void SettingsUpdated()
        {
            // The signal carries the full set of values, not only the one that changed, so a
            // listener can apply it without querying this class.
            _signalBus.Fire<AudioSettingsUpdatedSignal>(new AudioSettingsUpdatedSignal
            {
                MusicEnabled = _musicEnabled,
                SoundEnabled = _soundEnabled,
                SoundVolume = _soundVolume,
                MusicVolume = _musicVolume
            });
        }

        public void SetSoundVolume(float volume)
        {
            _soundVolume = volume;
            // Unlike Initialize, the setters call the storage without a null check, so an active
            // storage must exist before any setter runs; the signal fires only after Save returns.
            _saveManager.GetActiveStorage().SetSoundVolume(volume);
            _saveManager.Save();
            SettingsUpdated();
        }

        public void SetMusicVolume(float volume)
        {
            _musicVolume = volume;
            _saveManager.GetActiveStorage().SetMusicVolume(volume);
            _saveManager.Save();
            SettingsUpdated();
        }
        
        public void SetSoundEnabled(bool flag)
        {
            _soundEnabled = flag;
            _saveManager.GetActiveStorage().SetSoundEnabled(flag);
            _saveManager.Save();
            SettingsUpdated();
        }

        public void SetMusicEnabled(bool flag)
        {
            _musicEnabled = flag;
            _saveManager.GetActiveStorage().SetMusicEnabled(flag);
            _saveManager.Save();
            SettingsUpdated();
        }

        public float GetSoundVolume()
        {
            return _soundVolume;
        }

        public float GetMusicVolume()
        {
            return _musicVolume;
        }

        public bool GetSoundEnabled()
        {
            return _soundEnabled;
        }

        public bool GetMusicEnabled()
        {
            return _musicEnabled;
        }
    }
}
