// Stand-in for spine-unity (Spine.Unity): skeleton components and data asset that hold the values set and advance the animation state; nothing is drawn.
using System;
using UnityEngine;
using UnityEngine.UI;
using AnimationState = Spine.AnimationState;

namespace Spine.Unity
{
    public interface IHasSkeletonDataAsset
    {
        SkeletonDataAsset SkeletonDataAsset { get; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpineBone : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpineSlot : Attribute
    {
    }

    public class SkeletonDataAsset : ScriptableObject
    {
        private SkeletonData _skeletonData;

        public SkeletonData GetSkeletonData(bool quiet)
        {
            // Gives an empty SkeletonData, kept per asset, whatever quiet is, where spine-unity
            // reads the asset's skeleton file.
            return _skeletonData ??= new SkeletonData();
        }
    }

    public class SkeletonAnimation : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public float timeScale = 1f;
        public bool loop;

        // The starting animation, played from Awake as spine-unity's initialisation does.
        [SerializeField]
        private string _animationName;

        private Skeleton _skeleton;
        private AnimationState _state;

        public SkeletonDataAsset SkeletonDataAsset => skeletonDataAsset ??= ScriptableObject.CreateInstance<SkeletonDataAsset>();

        public Skeleton skeleton => _skeleton ??= new Skeleton();

        public AnimationState AnimationState => _state ??= new AnimationState();

        public string AnimationName
        {
            get => AnimationState.GetCurrent(0)?.Animation?.Name;
            set
            {
                if (value != AnimationName)
                {
                    // Always loops, whereas spine-unity's setter uses the loop field and clears
                    // track 0 for a null or empty name.
                    AnimationState.SetAnimation(0, SkeletonDataAsset.GetSkeletonData(true).FindAnimation(value), true);
                }
            }
        }

        private void Awake()
        {
            if (!string.IsNullOrEmpty(_animationName))
            {
                AnimationState.SetAnimation(0, SkeletonDataAsset.GetSkeletonData(true).FindAnimation(_animationName), loop);
            }
        }

        private void Update()
        {
            AnimationState.Update(Time.deltaTime * timeScale);
        }
    }

    public class SkeletonGraphic : MaskableGraphic
    {
        public Skeleton Skeleton { get; private set; }

        public void Initialize(bool overwrite)
        {
            if (overwrite || Skeleton == null)
            {
                Skeleton = new Skeleton();
            }
        }
    }
}
