/*
 * Keeps save slots in PlayerPrefs under the settings' prefix. The JSON list of slot references is
 * under prefix+storages, the active file name under prefix+active, a shared common storage under
 * prefix+common, and each slot under prefix+file_ plus its file name. The constructor restores the
 * list and the active slot. Every list change is written to PlayerPrefs at once, but reaches disk
 * only through Save. Selecting a slot builds a new storage object for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Game.Managers.SaveManager.Interfaces;
using UnityEngine;

namespace Game.Managers.SaveManager.PlayerPrefsManager
{
    /// <summary>
    /// Save slots in PlayerPrefs: the list of storages and the active one are kept under the
    /// settings' prefix, so they survive a restart.
    /// </summary>
    public class PlayerPrefsSaveManager : ISaveManager
    {
        /// <summary>
        /// IncludeFields makes System.Text.Json read and write public fields, which it otherwise
        /// skips.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { IncludeFields = true };

        private readonly Settings _settings;
        private readonly List<SaveStorageReference> _references;
        private readonly PlayerPrefsSaveStorage _commonStorage;
        private SaveStorageReference _activeReference;
        private PlayerPrefsSaveStorage _activeStorage;

        public PlayerPrefsSaveManager(Settings settings)
        {
            _settings = settings;
            var json = PlayerPrefs.GetString(_settings.Prefix + "storages", "");
            // A missing key reads as empty and starts an empty list.
            _references = json == "" ? new List<SaveStorageReference>() : JsonSerializer.Deserialize<List<SaveStorageReference>>(json, JsonOptions);
            _commonStorage = new PlayerPrefsSaveStorage(_settings.Prefix + "common");
            // A stored name that is no longer in the list leaves no slot active and rewrites the
            // active key as empty.
            SetActiveStorage(PlayerPrefs.GetString(_settings.Prefix + "active", ""));
        }

        public SaveStorageReference CreateStorage(string displayName)
        {
            // The Guid "N" format gives 32 hex digits with no dashes, followed by .dat.
            return CreateStorage(displayName, Guid.NewGuid().ToString("N") + ".dat");
        }

        public SaveStorageReference CreateStorage(string displayName, string fileName)
        {
            // An existing file name is not added twice; that slot only gets the new display name.
            var reference = _references.FirstOrDefault(x => x.FileName == fileName);
            if (reference == null)
            {
                reference = new SaveStorageReference { FileName = fileName };
                _references.Add(reference);
            }

            reference.DisplayName = displayName;
            WriteReferences();
            return reference;
        }

        public void RemoveStorage(string fileName)
        {
            _references.RemoveAll(x => x.FileName == fileName);
            PlayerPrefs.DeleteKey(_settings.Prefix + "file_" + fileName);
            WriteReferences();
            // Removing the active slot deselects it; removing any other slot leaves the selection
            // as it is.
            if (_activeReference?.FileName == fileName)
                SetActiveStorage("");
        }

        /// <summary>
        /// An unknown file name leaves no storage active.
        /// </summary>
        public void SetActiveStorage(string fileName)
        {
            // Names match exactly and case-sensitively.
            _activeReference = _references.FirstOrDefault(x => x.FileName == fileName);
            // A new storage object is made on every call, even when the slot is already active.
            _activeStorage = _activeReference == null ? null : new PlayerPrefsSaveStorage(_settings.Prefix + "file_" + fileName);
            // Storing the name lets the constructor restore it later; Save is still needed to
            // write it to disk.
            PlayerPrefs.SetString(_settings.Prefix + "active", _activeReference?.FileName ?? "");
            Debug.Log($"Active save storage: {_activeReference?.DisplayName ?? "none"} ({fileName})");
        }

        public SaveStorageReference[] GetAvailableStorageReferences()
        {
            // Callers get an array copy of the list, but the references in it are shared, so a
            // DisplayName changed on one is saved with the next list write.
            return _references.ToArray();
        }

        public ISaveStorage GetActiveStorage()
        {
            return _activeStorage;
        }

        public SaveStorageReference GetActiveStorageReference()
        {
            return _activeReference;
        }

        public ISaveStorage GetCommonStorage()
        {
            return _commonStorage;
        }

        public void Save()
        {
            // Writes out every pending PlayerPrefs change, including the slot list and active key
            // set earlier.
            PlayerPrefs.Save();
        }

        private void WriteReferences()
        {
            PlayerPrefs.SetString(_settings.Prefix + "storages", JsonSerializer.Serialize(_references, JsonOptions));
        }

        [Serializable]
        public class Settings
        {
            /// <summary>
            /// Starts every PlayerPrefs key of the saves.
            /// </summary>
            public string Prefix = "save_";
        }
    }
}
