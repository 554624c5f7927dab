using Spine.Unity;
using UnityEngine;

namespace Game.Classes.EquipSystem
{
    /// <summary>
    /// EquipColorComponent for a UI SkeletonGraphic: tints its primary and secondary Spine slots.
    /// Slot names missing from the current skeleton are skipped.
    /// </summary>
    public class UISkeletonColorComponent : MonoBehaviour
    {
        [SpineSlot]
        public string[] PrimarySlotNames;

        [SpineSlot]
        public string[] SecondarySlotNames;

        public SkeletonGraphic SkeletonGraphic;

        public void SetPrimaryColor(Color c)
        {
            SetColor(PrimarySlotNames, c);
        }

        public void SetSecondaryColor(Color c)
        {
            SetColor(SecondarySlotNames, c);
        }

        private void SetColor(string[] slotNames, Color c)
        {
            foreach (var slotName in slotNames)
            {
                SkeletonGraphic.Skeleton?.FindSlot(slotName)?.SetColor(c);
            }
        }
    }
}
