using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using Game.Managers.SaveManager.Interfaces;
using UnityEngine;

namespace Game.Managers.SaveManager.PlayerPrefsManager
{
    /// <summary>
    /// One storage kept as a single PlayerPrefs entry (its key is the storage's file name) holding
    /// its values as JSON text; every Set writes the entry.
    /// </summary>
    public class PlayerPrefsSaveStorage : ISaveStorage
    {
        private readonly string _key;
        /// <summary>
        /// Values are kept as invariant-culture strings and parsed back on Get.
        /// </summary>
        private readonly Dictionary<string, string> _values;

        public PlayerPrefsSaveStorage(string key)
        {
            _key = key;
            var json = PlayerPrefs.GetString(key, "");
            _values = json == "" ? new Dictionary<string, string>() : JsonSerializer.Deserialize<Dictionary<string, string>>(json);
        }

        public T Get<T>(string key, T defaultValue = default)
        {
            if (!_values.TryGetValue(key, out var value))
                return defaultValue;

            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            // Enums parse by name, case-sensitively; other types use invariant culture, so "0.8"
            // reads as 0.8 in any locale. Text that does not parse throws.
            return (T)(type.IsEnum ? Enum.Parse(type, value) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture));
        }

        public void Set<T>(string key, T value)
        {
            // A null value is stored as an empty string, so Get then returns "" instead of the
            // default.
            _values[key] = Convert.ToString(value, CultureInfo.InvariantCulture);
            PlayerPrefs.SetString(_key, JsonSerializer.Serialize(_values));
        }

        public bool GetMusicEnabled() => Get("music_enabled", true);
        public void SetMusicEnabled(bool value) => Set("music_enabled", value);
        public bool GetSoundEnabled() => Get("sound_enabled", true);
        public void SetSoundEnabled(bool value) => Set("sound_enabled", value);
        public string GetLocalizationAssetId(string defaultValue = null) => Get("localization", defaultValue);
        public void SetLocalizationAssetId(string id) => Set("localization", id);
        public void SetSoundVolume(float volume) => Set("sound_volume", volume);
        public void SetMusicVolume(float volume) => Set("music_volume", volume);
        /// <summary>
        /// Both volumes read 0.8 until first set.
        /// </summary>
        public float GetSoundVolume() => Get("sound_volume", 0.8f);
        public float GetMusicVolume() => Get("music_volume", 0.8f);
    }
}
