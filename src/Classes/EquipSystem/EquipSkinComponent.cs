using Spine.Unity;
using UnityEngine;

namespace Game.Classes.EquipSystem
{
    /// <summary>
    /// Sets the character's Spine skin and remembers its name (null before the first one).
    /// </summary>
    public class EquipSkinComponent : MonoBehaviour
    {
        private string _skin;

        public SkeletonAnimation SkeletonAnimation;

        public string GetSkin()
        {
            return _skin;
        }

        public void SetSkin(string spineSkinName)
        {
            _skin = spineSkinName;
            SkeletonAnimation.skeleton.SetSkin(spineSkinName);
        }
    }
}
