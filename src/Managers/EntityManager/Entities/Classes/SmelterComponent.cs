/*
 * Shows a smelter's contents and smelting progress from two replication streams. Chest updates
 * choose the displayed item sprite, reading the grid the same way the repair chest does: index 2
 * above 0 means an item is present and index 3 is its type. Smelter updates show the health bar
 * and run the child RotateTransform components while processing, and set the bar to the share of
 * the current smelt already done. The bar comes from the pool on spawn and goes back on despawn,
 * and every handler subscribed in the constructor is removed in Dispose.
 */
using Game.Helpers;
using Game.Managers.ItemManager;
using Game.Managers.SpriteAtlasManager;
using Game.UI.Health;
using ServerDefinitions;
using UnityEngine;

namespace Game.Managers.EntityManager.Entities.Classes
{
    public class SmelterComponent : System.IDisposable, IComponent
    {
        private readonly ItemManager.ItemManager _itemManager;
        /// <summary>
        /// Starts at -1 so the first item present always loads its sprite.
        /// </summary>
        private          ItemType          _latestItemType = (ItemType)(-1);
        private readonly SpriteRenderer          _renderer;
        private readonly RotateTransform[]       _rotateComponents;
        private readonly SpriteLoader            _spriteLoader;
        private readonly UIHealth.Pool           _uiHealthPool;
        private readonly IEntity                       _entity;
        private          UIHealth                _uiHealth;
        /// <summary>
        /// Kept between updates, since an update may carry the remaining time without the maximum.
        /// </summary>
        private          float                   _maxTimeout;

        public SmelterComponent(IEntity           entity,
                                UIHealth.Pool     uiHealthPool,
                                ItemManager.ItemManager itemManager,
                                SpriteRenderer    renderer,
                                SpriteLoader      spriteLoader)
        {
            _entity        = entity;
            _uiHealthPool  = uiHealthPool;
            _itemManager   = itemManager;
            _renderer      = renderer;
            _spriteLoader  = spriteLoader;
            _entity.GetReplicationHandler().ChestReplicationHandler   += OnChestReplicated;
            _entity.GetReplicationHandler().SmelterReplicationHandler += OnSmelterReplicated;
            _entity.DespawnedHandler                                  += OnDespawned;
            _entity.ReinitializeHandler                               += OnSpawned;
            _rotateComponents                                         =  _entity.GetTransform().GetComponentsInChildren<RotateTransform>();
            // The rotators stay off until the smelter reports that it is processing.
            foreach (var rotateTransform in _rotateComponents)
            {
                rotateTransform.enabled = false;
            }
        }

        public bool IsTickable() { return false; }

        public bool IsLateTickable() { return false; }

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
            _entity.ReinitializeHandler                               -= OnSpawned;
            _entity.DespawnedHandler                                  -= OnDespawned;
            _entity.GetReplicationHandler().ChestReplicationHandler   -= OnChestReplicated;
            _entity.GetReplicationHandler().SmelterReplicationHandler -= OnSmelterReplicated;
        }

        private void OnSpawned() { _uiHealth = _uiHealthPool.Spawn(_entity); }

        private void OnDespawned()
        {
            if (_uiHealth != null)
            {
                _uiHealthPool.Despawn(_uiHealth);
                _uiHealth = null;
            }
        }

        private void OnSmelterReplicated(SmelterComponentRepl obj)
        {
            // With no bar, before spawn or after despawn, or with no IsProcessing field, the
            // visibility of the bar is left as it is.
            if (obj.IsProcessing != null && _uiHealth != null)
            {
                if (obj.IsProcessing.Value && !_uiHealth.gameObject.activeSelf)
                {
                    _uiHealth.gameObject.SetActive(true);
                    foreach (var rotateTransform in _rotateComponents)
                    {
                        rotateTransform.enabled = true;
                    }
                }
                else if (!obj.IsProcessing.Value && _uiHealth.gameObject.activeSelf)
                {
                    _uiHealth.gameObject.SetActive(false);
                    foreach (var rotateTransform in _rotateComponents)
                    {
                        rotateTransform.enabled = false;
                    }
                }
            }

            // The maximum is stored before the timeout is read, so an update carrying both uses
            // the new maximum.
            if (obj.CurrentMaxTimeout != null)
            {
                _maxTimeout = obj.CurrentMaxTimeout.Value;
            }
            
            if (obj.Timeout != null)
            {
                // With 2 seconds left of an 8-second smelt, remain is 0.25 and the bar shows 0.75.
                var remain = obj.Timeout.Value / _maxTimeout;
                _uiHealth?.SetProgress(1f - remain);
            }
        }

        private void OnChestReplicated(ChestComponentRepl obj)
        {
            var hasItem         = false;
            var currentItemType = _latestItemType;
            // Grids with fewer than five entries keep the last type and show no item.
            if (obj.Grid.Count > 4)
            {
                currentItemType = (ItemType)obj.Grid[3];
            }
            if (obj.Grid.Count > 4 && obj.Grid[2] > 0)
            {
                hasItem = true;
            }
            // The sprite is reloaded only when the item type changes, looked up in the "Inventory"
            // atlas by the lower-case enum name.
            if (hasItem && currentItemType != _latestItemType)
            {
                _latestItemType = currentItemType;
                _renderer.sprite = _spriteLoader.GetSpriteFromAtlas("Inventory", currentItemType.ToString().ToLower());
            }
            _renderer.enabled = hasItem;
        }
    }
}
