using Spine.Unity;
using UnityEngine;

namespace Game.Classes.EquipSystem
{
    /// <summary>
    /// The skeleton that draws the equipment, skinned like the character. A skin change can
    /// replace attachments, so the owner equips again after SetTemplateSkin.
    /// </summary>
    public class EquipsVisualsComponent : MonoBehaviour
    {
        public SkeletonAnimation SkeletonAnimation;

        public void Equip(string slotName, string attachmentName)
        {
            SkeletonAnimation.skeleton.SetAttachment(slotName, string.IsNullOrEmpty(attachmentName) ? null : attachmentName);
        }

        public void SetTemplateSkin(string spineSkinName)
        {
            SkeletonAnimation.skeleton.SetSkin(spineSkinName);
        }
    }
}
