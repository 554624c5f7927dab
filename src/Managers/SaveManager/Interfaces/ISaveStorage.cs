/*
 * Key-value save storage with generic Get and Set. Get takes a fallback that is default(T) when
 * omitted. Typed accessors cover music and sound toggles, both volumes and a localization asset
 * id.
 */
using UnityEngine;

namespace Game.Managers.SaveManager.Interfaces
{
    public interface ISaveStorage
    {
        T Get<T>(string key, T defaultValue = default);

        void Set<T>(string key, T value);
        
        bool GetMusicEnabled();
        void SetMusicEnabled(bool value);
        
        bool GetSoundEnabled();
        void SetSoundEnabled(bool value);
        
        /// <summary>
        /// The fallback is null when none is given.
        /// </summary>
        string GetLocalizationAssetId(string defaultValue = null);
        void SetLocalizationAssetId(string id);
        
        void SetSoundVolume(float volume);
        void SetMusicVolume(float volume);
        
        float GetSoundVolume();
        float GetMusicVolume();
    }
}
