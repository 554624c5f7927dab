using Game.Managers.EntityManager.Entities.Shield;
using Spine.Unity;
using UnityEngine;

namespace Game.Classes.EquipSystem
{
    /// <summary>
    /// Shows the held weapon and shield as attachments of their Spine slots, named by the asset's
    /// sprite. A null asset or an empty sprite name (the Hand entries) empties the slot.
    /// </summary>
    public class EquipSystem : MonoBehaviour
    {
        public enum EquipType
        {
            Weapon,
            Shield
        }

        [SpineSlot]
        public string WeaponSlot;

        [SpineSlot]
        public string ShieldSlot;

        public void Equip(EquipAsset equipAsset)
        {
            GetComponent<EquipsVisualsComponent>().Equip(WeaponSlot, equipAsset != null ? equipAsset.Sprite : null);
        }

        public void EquipShield(Shield shield)
        {
            GetComponent<EquipsVisualsComponent>().Equip(ShieldSlot, shield != null ? shield.Sprite : null);
        }
    }
}
