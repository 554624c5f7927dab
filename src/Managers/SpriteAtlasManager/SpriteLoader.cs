using System.Collections.Generic;
using UnityEngine;

namespace Game.Managers.SpriteAtlasManager
{
    public class SpriteLoader
    {
        public static SpriteLoader Instance;

        private readonly Dictionary<int, Sprite> _cache = new Dictionary<int, Sprite>();
        private readonly AtlasManager _atlasManager;

        public SpriteLoader(AtlasManager atlasManager) 
        {
            _atlasManager = atlasManager;
            // The static Instance is the most recently built loader, overwritten on each
            // construction.
            Instance = this;
        }

        public Sprite GetSpriteFromAtlas(string atlas, string sprite)
        {
            Sprite sp = null;
            // The key concatenates atlas and sprite names, so ("ab","c") and ("a","bc") share an
            // entry. Different strings can also collide as hashes.
            var hash = Animator.StringToHash(atlas + sprite);
            if (_cache.TryGetValue(hash, out sp))
            {
                return sp;
            }
            
            sp = _atlasManager.GetAtlasFromCache(atlas)?.GetSprite(sprite);
            
            // A miss is not cached, so a sprite requested before its atlas loads is looked up again
            // once the atlas arrives.
            if (sp != null)
            {
                _cache.Add(hash, sp);
            }
            return sp;
        }
    }
}
