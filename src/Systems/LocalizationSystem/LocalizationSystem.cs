/*
 * Loads localization assets into per-language key/value tables, picks the active language and
 * translates keys. The constructor parses every asset and defaults to the first one. Initialize,
 * run by Zenject, applies the saved choice and then the device language, each through SelectAsset,
 * which fires LocalizationChangedSignal when the id is found. The _ and __ methods look up keys in
 * the active table and can substitute numbered placeholders. The __ methods also turn literal
 * backslash-n pairs into line breaks.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Managers.SaveManager.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.Systems.LocalizationSystem
{
    public class LocalizationSystem : IInitializable
    {
        private readonly ISaveManager          _saveManager;
        private readonly string                _defaultId;
        private readonly SignalBus             _signalBus;
        private          string                _currentId;

        /// <summary>
        /// Maps each asset Id to its key-to-text table; only ids present here can become current.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, string>> _parsedAssets = new Dictionary<string, Dictionary<string, string>>();

        public LocalizationSystem(LocalizationAsset[] assets, ISaveManager saveManager, string defaultId, SignalBus signalBus)
        {
            _saveManager = saveManager;
            _defaultId = defaultId;
            _signalBus = signalBus;
            foreach (var asset in assets)
            {
                // Zip pairs Keys and Values by index and drops any extra entries in the longer
                // array; a repeated key makes ToDictionary throw, and a repeated asset Id makes
                // the next line throw.
                var keyValuePairs = asset.Keys.Zip(asset.Values, (k, v) => new {k, v}).ToDictionary(pair => pair.k, pair => pair.v);
                _parsedAssets.Add(asset.Id, keyValuePairs);
            }
            
            // With no assets, _currentId stays null, but the lookup methods need a current id that
            // exists in the table.
            if (assets.Length > 0)
            {
                _currentId = assets[0].Id;
            }
        }

        public void Initialize()
        {
            // The saved id is applied first; SelectAsset ignores ids with no asset, so the
            // constructor's first asset stays current when neither the saved id nor the default id
            // exists.
            SelectAsset(_saveManager.GetActiveStorage()?.GetLocalizationAssetId(_defaultId) ?? _defaultId);
            // A recognised device language whose asset exists replaces the saved choice; other
            // languages, or languages without an asset, keep it.
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Russian:
                    SelectAsset("ru");
                    break;
                case SystemLanguage.Ukrainian:
                    SelectAsset("ukr");
                    break;
                case SystemLanguage.Portuguese:
                    SelectAsset("pt");
                    break;
                case SystemLanguage.French:
                    SelectAsset("fr");
                    break;
                case SystemLanguage.Japanese:
                    SelectAsset("ja");
                    break;
                case SystemLanguage.Czech:
                    SelectAsset("cz");
                    break;
                case SystemLanguage.Finnish:
                    SelectAsset("fi");
                    break;
                case SystemLanguage.Polish:
                    SelectAsset("pl");
                    break;
                case SystemLanguage.Turkish:
                    SelectAsset("tr");
                    break;
                case SystemLanguage.SerboCroatian:
                    SelectAsset("rs");
                    break;
                case SystemLanguage.Indonesian:
                    SelectAsset("ms");
                    break;
                case SystemLanguage.Spanish:
                    SelectAsset("es");
                    break;
                case SystemLanguage.Swedish:
                    SelectAsset("sw");
                    break;
                case SystemLanguage.Arabic:
                    SelectAsset("ar");
                    break;
                case SystemLanguage.German:
                    SelectAsset("de");
                    break;
                case SystemLanguage.Latvian:
                    SelectAsset("lv");
                    break;
                case SystemLanguage.Romanian:
                    SelectAsset("ro");
                    break;
                case SystemLanguage.Norwegian:
                    SelectAsset("no");
                    break;
            }
        }

        public void SelectAsset(string id)
        {
            // Unknown ids are ignored silently, leaving the current asset in place and firing no
            // signal; selecting the id that is already current still fires.
            if (_parsedAssets.ContainsKey(id))
            {
                _currentId = id;
                _signalBus.Fire<LocalizationChangedSignal>();
            }
        }
        
        public string _(string key, bool returnEmpty = false)
        {
            if (_parsedAssets[_currentId].ContainsKey(key))
            {
                return _parsedAssets[_currentId][key];
            }

            // A missing key returns the key itself, or an empty string when returnEmpty is set.
            return returnEmpty ? string.Empty : key;
        }
        
        public string __(string key)
        {
            if (_parsedAssets[_currentId].ContainsKey(key))
            {
                // Stored text holds a backslash followed by n as two characters; this replaces
                // each such pair with a real newline.
                return _parsedAssets[_currentId][key].Replace("\\n", "\n");
            }

            return key;
        }
        
        public string __(string key, params string[] args)
        {
            // Binds to the non-params lookup overload, so a missing key comes back as the key;
            // then each {i} is replaced by args[i], e.g. "Level {0}" with "3" gives "Level 3".
            string value = _(key);
            for (int i = 0; i < args.Length; i++)
            {
                value = value.Replace("{" + i + "}", args[i]);
            }

            return value.Replace("\\n", "\n");
        }
        
        public string _(string key, params string[] args)
        {
            // Same substitution without newline conversion; a placeholder with no matching
            // argument is left in place.
            string value = _(key);
            for (int i = 0; i < args.Length; i++)
            {
                value = value.Replace("{" + i + "}", args[i]);
            }

            return value;
        }

        public string GetCurrentId()
        {
            return _currentId;
        }
    }
}
