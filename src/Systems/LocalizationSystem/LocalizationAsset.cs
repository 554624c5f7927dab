/*
 * Editor asset for one language: Id names it, and Keys and Values are paired by index.
 */
using UnityEngine;

namespace Game.Systems.LocalizationSystem
{
    [CreateAssetMenu(fileName = "LocalizationAsset", menuName = "Assets/LocalizationAsset")]
    public class LocalizationAsset : ScriptableObject
    {
        public string   Id;
        public string[] Keys;
        public string[] Values;
    }
}
