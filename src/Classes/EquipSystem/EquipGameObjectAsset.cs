/*
 * Inspector-created asset that wraps a single prefab reference for the equip system.
 */
using UnityEngine;

namespace Game.Classes.EquipSystem
{
    [CreateAssetMenu(fileName = "EquipGameObjectAsset", menuName = "Assets/EquipGameObjectAsset")]
    public class EquipGameObjectAsset : ScriptableObject
    {
        public GameObject Prefab;
    }
}
