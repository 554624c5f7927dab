/*
 * Loads badge sprites from Resources under "Badges/<badge name>" and caches each result per badge,
 * so later calls for the same badge skip the load.
 */
using System.Collections.Generic;
using UnityEngine;
using ServerDefinitions;

namespace Game.Managers.BadgeManager
{
    public class BadgeManager
    {
        private readonly Dictionary<Badge, Sprite> _cache = new Dictionary<Badge, Sprite>();

        public Sprite GetSpriteForBadge(Badge badge)
        {
            if (!_cache.TryGetValue(badge, out var sprite))
            {
                // A missing asset yields null from Resources.Load, and that null is cached too, so
                // it is never retried.
                sprite = Resources.Load<Sprite>("Badges/" + badge.ToString());
                _cache.Add(badge, sprite);
            }

            return sprite;
        }
    }
}
