/*
 * Groups the audio clips an entity can play, marked serializable so Unity can store it and show it
 * as a nested field on a component.
 */
using UnityEngine;

namespace Game.Managers.EntityManager.Entities
{
    [System.Serializable]
    public class EntityAudioSettings
    {
        public AudioClip DamageAudio;
        
        public AudioClip DeathAudio;
        
        public AudioClip SpawnedAudio;
        
        public AudioClip LifetimeAudio;
        
        public AudioClip Custom1;
        
        public AudioClip Custom2;
    }
}
