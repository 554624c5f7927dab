/*
 * Serializable set of Spine animation names and playback speeds, editable in the Unity inspector;
 * each single time scale defaults to 1, normal speed.
 */
using System;

namespace Game.Managers.EntityManager.Entities.Classes
{
    [Serializable]
    public class SpineAnimationSettings
    {
        public string[] HitAnimations;
        public string   IdleAnimation;
        public string   InteractAnimation;
        public string   MovementAnimation;

        public float IdleAnimationTimeScale     = 1f;
        public float InteractAnimationTimeScale = 1f;
        public float MovementAnimationTimeScale = 1f;

        public float[] HitAnimationsTimeScale;
        public string RunAnimation;
    }
}
