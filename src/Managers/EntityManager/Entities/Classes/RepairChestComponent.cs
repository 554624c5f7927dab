/*
 * Displays the item stored in a repair chest and the progress of its repair. Replicated chest
 * grids are read by index: index 2 above 0 means an item is present, index 3 is its item type and
 * index 4 its current durability. A health bar taken from the pool on spawn and returned on
 * despawn shows durability relative to the item's maximum, and the child RotateTransform
 * components run only while that bar is visible.
 */
using Game.Helpers;
using Game.Managers.ItemManager;
using Game.Managers.SpriteAtlasManager;
using Game.UI.Health;
using ServerDefinitions;
using UnityEngine;

namespace Game.Managers.EntityManager.Entities.Classes
{
    public class RepairChestComponent : System.IDisposable, IComponent
    {
        private readonly IEntity            _entity;
        private readonly ItemManager.ItemManager _itemManager;
        private          ItemType                _latestItemType = (ItemType)(-1);
        private readonly SpriteRenderer          _renderer;
        private readonly RotateTransform[]       _rotateComponents;
        private readonly SpriteLoader            _spriteLoader;
        private readonly UIHealth.Pool           _uiHealthPool;
        private          UIHealth                _uiHealth;

        public RepairChestComponent(IEntity           entity,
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
            _entity.GetReplicationHandler().ChestReplicationHandler += OnChestReplicated;
            _entity.DespawnedHandler                                += OnDespawned;
            _entity.ReinitializeHandler                             += OnSpawned;
            // The rotators start disabled and are switched on only when a repair shows progress.
            _rotateComponents                                       =  _entity.GetTransform().GetComponentsInChildren<RotateTransform>();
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
            _entity.ReinitializeHandler                             -= OnSpawned;
            _entity.DespawnedHandler                                -= OnDespawned;
            _entity.GetReplicationHandler().ChestReplicationHandler -= OnChestReplicated;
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

        private void OnChestReplicated(ChestComponentRepl obj)
        {
            var hasDurability  = false;
            var hasItem        = false;
            var currentItemType = _latestItemType;
            // Grids with fewer than five entries keep the last type and end with no item shown and
            // the bar hidden.
            if (obj.Grid.Count > 4)
            {
                currentItemType = (ItemType)obj.Grid[3];
                // Durability below the item's maximum counts as still repairing; for example 30 of
                // 120 shows progress 0.25, while 120 of 120 hides the bar.
                if (obj.Grid[4] < _itemManager.GetDurability((ItemType)obj.Grid[3]))
                {
                    hasDurability = true;
                    _uiHealth?.SetProgress(obj.Grid[4] / (float)_itemManager.GetDurability(currentItemType));
                }
            }
            if (obj.Grid.Count > 4 && obj.Grid[2] > 0)
            {
                hasItem = true;
            }
            // The sprite is loaded only when the item type changes; -1 means none is shown yet.
            if (hasItem && currentItemType != _latestItemType)
            {
                _latestItemType = currentItemType;
                // The sprite is looked up in the "Inventory" atlas by the item type's enum name in
                // lower case.
                _renderer.sprite = _spriteLoader.GetSpriteFromAtlas("Inventory", currentItemType.ToString().ToLower());
            }
            if (_uiHealth != null)
            {
                // The activeSelf checks make each show or hide happen only on a change, not on
                // every update.
                if (hasDurability && !_uiHealth.gameObject.activeSelf)
                {
                    _uiHealth.gameObject.SetActive(true);
                    foreach (var rotateTransform in _rotateComponents)
                    {
                        rotateTransform.enabled = true;
                    }
                }
                else if (!hasDurability && _uiHealth.gameObject.activeSelf)
                {
                    _uiHealth.gameObject.SetActive(false);
                    foreach (var rotateTransform in _rotateComponents)
                    {
                        rotateTransform.enabled = false;
                    }
                }
            }
            // Hides the item sprite whenever no item is present, even though the last sprite stays
            // assigned.
            _renderer.enabled = hasItem;
        }
    }
}
