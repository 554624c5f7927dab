/*
 * Caches sprite atlases loaded asynchronously from Resources and counts the loads still in flight,
 * so IsLoaded can report when the cache is complete. Entries are keyed by the path given to
 * PreloadAtlases or the name given to AddAtlas. The constructor hooks Unity's static
 * atlasRequested event, which is answered from a second dictionary keyed by tag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;

namespace Game.Managers.SpriteAtlasManager
{
    public class AtlasManager
    {
        public const string ATLAS_INVENTORY_ICONS = "Inventory";
        public const string ATLAS_ENTITY_ICONS = "EntitiesIcons";
        public const string ATLAS_CATEGORY_ICONS = "Categories";
        public const string ATLAS_BADGE_ICONS = "Badges";
        public const string ATLAS_BUILDINGS = "Buildings";
        public const string ATLAS_SHIELDS = "Shields";
        public const string ATLAS_EQUIP_ITEMS = "EquipItems";
        public const string ATLAS_INTERACTS = "Interact";
        
        /// <summary>
        /// Incremented when a load starts and decremented in that load's completion callback, so it
        /// returns to zero only after every started load has finished.
        /// </summary>
        private int _currentLoadingCount;

        private readonly Dictionary<string, SpriteAtlas> _atlases = new();
        private readonly Dictionary<string, SpriteAtlas> _tagToAtlases = new();
        public AtlasManager() 
        {
            // Unity raises this event for late-binding atlases and waits for the callback to
            // supply one.
            UnityEngine.U2D.SpriteAtlasManager.atlasRequested += OnAtlasRequested;
        }

        private void OnAtlasRequested(string tag, Action<SpriteAtlas> action)
        {
            // The callback is invoked even for an unknown tag, and then receives null.
            action.Invoke(_tagToAtlases.ContainsKey(tag) ? _tagToAtlases[tag] : null);
        }

        /// <summary>
        /// A path that is already being loaded is not yet in _atlases, so calling again before
        /// completion starts a second load, and that load then overwrites the cached entry.
        /// </summary>
        public void PreloadAtlases(string[] paths) 
        {
            foreach (string path in paths) 
            {
                // Skips paths that have already finished loading and names added through AddAtlas.
                if (!_atlases.ContainsKey(path)) 
                {
                    _currentLoadingCount++;
                
                    ResourceRequest operation = Resources.LoadAsync<SpriteAtlas>(path);
                    operation.completed += op =>
                    {
                        // Stores null when the asset at the path is missing or is not a
                        // SpriteAtlas, so ContainsAtlas is then true while GetAtlasFromCache
                        // returns null.
                        _atlases[path] = operation.asset as SpriteAtlas;
                        _currentLoadingCount--;
                    };
                }
            }
        }

        public SpriteAtlas GetAtlasFromCache(string name)
        {
            return _atlases.TryGetValue(name, out var atlas) ? atlas : null;
        }

        public bool IsLoaded() 
        {
            // Also true before any preload has been started.
            return _currentLoadingCount == 0;
        }

        public void AddAtlas(string atlasName, SpriteAtlas atlas) 
        {
            // Dictionary.Add throws ArgumentException if the name is already cached, including a
            // path already cached by PreloadAtlases.
            _atlases.Add(atlasName, atlas);
        }

        public bool ContainsAtlas(string atlasName)
        {
            return _atlases.ContainsKey(atlasName);
        }
    }
}
