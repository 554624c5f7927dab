/*
 * Tints two groups of Spine skeleton slots, one with a primary and one with a secondary color.
 * Each setter stores its color and applies it to every slot named in its array. RefreshColor
 * reapplies both stored colors without taking new ones.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Game.Classes.EquipSystem
{
    public class EquipColorComponent : MonoBehaviour
    {
        /// <summary>
        /// Before any setter runs, both colors hold default(Color), all zeros, so RefreshColor
        /// would apply transparent black.
        /// </summary>
        private Color _currentPrimaryColor;
        private Color _currentSecondaryColor;

        /// <summary>
        /// SpineSlot lets the Inspector pick these names from the skeleton's slots; each name is
        /// looked up on the skeleton again on every call.
        /// </summary>
        [SpineSlot]
        public string[] PrimarySlotNames;

        [SpineSlot]
        public string[] SecondarySlotNames;

        public SkeletonAnimation SkeletonAnimation;

        private void Awake()
        {
        }

        private void Start()
        {
        }

        public void SetPrimaryColor(Color c)
        {
            _currentPrimaryColor = c;
            foreach (var slotName in PrimarySlotNames)
            {
                var slot = SkeletonAnimation.skeleton.FindSlot(slotName);
                slot.SetColor(_currentPrimaryColor);
            }
        }

        public void SetSecondaryColor(Color c)
        {
            _currentSecondaryColor = c;
            foreach (var slotName in SecondarySlotNames)
            {
                var slot = SkeletonAnimation.skeleton.FindSlot(slotName);
                slot.SetColor(_currentSecondaryColor);
            }
        }

        public void RefreshColor()
        {
            foreach (var slotName in PrimarySlotNames)
            {
                var slot = SkeletonAnimation.skeleton.FindSlot(slotName);
                slot.SetColor(_currentPrimaryColor);
            }

            foreach (var slotName in SecondarySlotNames)
            {
                var slot = SkeletonAnimation.skeleton.FindSlot(slotName);
                slot.SetColor(_currentSecondaryColor);
            }
        }
    }
}
