/*
 * Inspector-created asset for an equippable item, holding an attack animation number, an
 * EquipType, a sprite name, a sound clip and a pitch spread that defaults to 0.1.
 */
using UnityEngine;
using static Game.Classes.EquipSystem.EquipSystem;

namespace Game.Classes.EquipSystem
{
    [CreateAssetMenu(fileName = "EquipAsset", menuName = "Assets/EquipAsset")]
    public class EquipAsset : ScriptableObject
    {
        public int AttackAnimation;
        public EquipType EquipType;
        public string Sprite;
        public AudioClip Audio;
        public float PitchSpread = 0.1f;
    }
}
