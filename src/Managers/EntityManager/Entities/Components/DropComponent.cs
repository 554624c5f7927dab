/*
 * Draws a dropped item by taking its sprite from the Inventory atlas. When the drop carries a lock
 * hash, it tints the sprite red and shows a lock icon unless the hash matches the signed-in user.
 * OnReinitialize restores the plain, unlocked look, and each replication works out the lock state
 * from scratch. Both handlers are attached in the constructor and removed in Dispose.
 */
using System;
using Game.Helpers;
using Game.Managers.AuthManager;
using Game.Managers.EntityManager.Entities.Classes;
using Game.Managers.SpriteAtlasManager;
using UnityEngine;

namespace Game.Managers.EntityManager.Entities.Components
{
    public class DropComponent : IDisposable, IComponent
    {
        private readonly IEntity _entity;
        private readonly AuthManager.AuthManager _authManager;
        private readonly SpriteRenderer _lockRenderer;
        private readonly SpriteLoader _spriteLoader;
        private readonly SpriteRenderer _spriteRenderer;

        public DropComponent(IEntity entity, 
            SpriteRenderer spriteRenderer, 
            SpriteLoader spriteLoader, 
            SpriteRenderer lockRenderer, 
            AuthManager.AuthManager authManager)
        {
            _entity = entity;
            _spriteRenderer = spriteRenderer;
            _spriteLoader = spriteLoader;
            _lockRenderer = lockRenderer;
            _authManager = authManager;
            _entity.GetReplicationHandler().DropReplicationHandler += OnDropReplicated;
            _entity.ReinitializeHandler += OnReinitialize;
        }

        private void OnReinitialize()
        {
            _lockRenderer.enabled = false;
            _spriteRenderer.color = Color.white;
        }

        public bool IsTickable()
        {
            return false;
        }

        public bool IsLateTickable()
        {
            return false;
        }

        public void Initialize()
        {
        }

        public void Tick()
        {
        }

        public void LateTick()
        {
        }

        public void Dispose()
        {
            _entity.GetReplicationHandler().DropReplicationHandler -= OnDropReplicated;
            _entity.ReinitializeHandler -= OnReinitialize;
        }

        private void OnDropReplicated(DropComponentRepl obj)
        {
            // A missing or empty lock hash means the drop is unlocked.
            if (obj.LockHash != null && !string.IsNullOrEmpty(obj.LockHash.Value))
            {
                // Ownership is checked by comparing the hash with the first eight characters of
                // CryptoHelper.CreateMD5 of the current user id; a signed-out user never matches.
                if (_authManager.IsAuthenticated() && obj.LockHash.Value == CryptoHelper.CreateMD5(_authManager.GetUserId()).Substring(0, 8))
                {
                    _lockRenderer.enabled = false;
                    _spriteRenderer.color = Color.white;
                }
                else
                {
                    _lockRenderer.enabled = true;
                    _spriteRenderer.color = Color.red;
                }
            }
            else
            {
                _lockRenderer.enabled = false;
                _spriteRenderer.color = Color.white;
            }

            // The sprite name is the lower-cased ItemType enum name; when ItemType is absent, the
            // sprite stays unchanged.
            if (obj.ItemType != null)
                _spriteRenderer.sprite =
                    _spriteLoader.GetSpriteFromAtlas("Inventory", ((ServerDefinitions.ItemType) obj.ItemType.Value).ToString().ToLower());
        }
    }
}
