/*
 * Two pooling contracts: an object reports its source prefab and gets spawn and despawn hooks, and
 * the generic form passes one argument on spawn.
 */
using UnityEngine;

namespace Game.Helpers
{
    public interface ICustomPrefabPoolable
    {
        GameObject GetPrefab();
        void OnSpawn();
        void OnDespawn();
    }
    
    public interface ICustomPrefabPoolable<in TParam1>
    {
        GameObject GetPrefab();
        void OnSpawn(TParam1 param);
        void OnDespawn();
    }
}
