/*
 * Pooled wrapper around one AudioSource found in the object's children, giving AudioManager a
 * small API for clip, loop mode, pitch, volume and playback. Its nested Pool resets the source on
 * every spawn and stops it on every despawn, so a reused instance starts from clip, pitch 1 and
 * volume 1.
 */
using ModestTree;
using UnityEngine;
using Zenject;

namespace Game.Managers.AudioManager
{
    public class PlayableAudio : MonoBehaviour
    {
        private AudioSource _audioSource;

        private void Awake()
        {
            // The source may sit on a child object; the assert fails early if the prefab lacks
            // one, since every method here uses it.
            _audioSource = GetComponentInChildren<AudioSource>();
            Assert.IsNotNull(_audioSource);
        }

        /// <summary>
        /// Runs on each spawn so a reused instance does not keep the previous caller's pitch or
        /// volume.
        /// </summary>
        private void Reinitialize(AudioClip audioClip)
        {
            _audioSource.clip = audioClip;
            _audioSource.pitch = 1f;
            _audioSource.volume = 1f;
        }

        public AudioClip GetClip()
        {
            return _audioSource.clip;
        }

        public void Play()
        {
            _audioSource.Play();
        }

        private void Despawned()
        {
            _audioSource.Stop();
        }

        public void SetMode(AudioManager.EPlayMode playMode)
        {
            // Loop plays until stopped or despawned; Single plays once, after which IsPlaying
            // returns false.
            _audioSource.loop = playMode == AudioManager.EPlayMode.Loop;
        }

        public void SetPitch(float pitch)
        {
            _audioSource.pitch = pitch;
        }

        public bool IsPlaying()
        {
            return _audioSource.isPlaying;
        }

        public void SetVolume(float f)
        {
            _audioSource.volume = f;
        }

        public void StopPlaying()
        {
            _audioSource.Stop();
        }

        /// <summary>
        /// Spawn takes the clip as its one parameter and passes it through to Reinitialize.
        /// </summary>
        public class Pool : MonoMemoryPool<AudioClip, PlayableAudio>
        {
            protected override void Reinitialize(AudioClip p1, PlayableAudio item)
            {
                base.Reinitialize(p1, item);
                item.Reinitialize(p1);
            }

            protected override void OnDespawned(PlayableAudio item)
            {
                base.OnDespawned(item);
                item.Despawned();
            }
        }
    }
}
