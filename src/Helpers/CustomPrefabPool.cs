/*
 * Pools component instances per prefab, each prefab with its own stack, created on first use.
 * WarmUp fills a stack up to the settings' initial size. Spawn pops an instance or instantiates
 * one, activates it and passes it the parameter. Despawn runs the item's own cleanup, deactivates
 * it and pushes it onto the stack of the prefab the item reports. All instances are parented under
 * the given transform.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Game.Helpers
{
    /// <summary>
    /// One pool of inactive instances per prefab, kept under a parent transform; items go back to
    /// the pool of the prefab they name.
    /// </summary>
    public class CustomPrefabPool<TParam, TValue> where TValue : Component, ICustomPrefabPoolable<TParam>
    {
        private readonly Dictionary<GameObject, Stack<TValue>> _pools = new Dictionary<GameObject, Stack<TValue>>();
        private readonly MemoryPoolSettings _settings;
        private readonly Transform _parent;

        public CustomPrefabPool(MemoryPoolSettings settings, Transform parent)
        {
            _settings = settings;
            _parent = parent;
        }

        public void WarmUp(GameObject prefab)
        {
            Stack<TValue> pool = GetPool(prefab);
            while (pool.Count < _settings.InitialSize)
            {
                pool.Push(Create(prefab));
            }
        }

        public TValue Spawn(GameObject prefab, TParam param)
        {
            Stack<TValue> pool = GetPool(prefab);
            // An empty stack does not block: a new instance is made, so a pool can grow past
            // InitialSize.
            TValue item = pool.Count > 0 ? pool.Pop() : Create(prefab);
            item.gameObject.SetActive(true);
            item.OnSpawn(param);
            return item;
        }

        public void Despawn(TValue item)
        {
            item.OnDespawn();
            item.gameObject.SetActive(false);
            Stack<TValue> pool = GetPool(item.GetPrefab());
            // Without this check, an item despawned twice would sit in the stack twice and be
            // handed out to two callers. Contains scans the whole stack.
            if (!pool.Contains(item))
            {
                pool.Push(item);
            }
        }

        private Stack<TValue> GetPool(GameObject prefab)
        {
            if (!_pools.TryGetValue(prefab, out Stack<TValue> pool))
            {
                pool = new Stack<TValue>();
                _pools[prefab] = pool;
            }

            return pool;
        }

        private TValue Create(GameObject prefab)
        {
            GameObject instance = Object.Instantiate(prefab, _parent);
            // Instances start inactive, so warmed-up items stay hidden until Spawn activates them.
            instance.SetActive(false);
            return instance.GetComponent<TValue>();
        }
    }
}
