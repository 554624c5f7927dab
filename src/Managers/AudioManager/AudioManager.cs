/*
 * Plays pooled PlayableAudio objects and tracks how many instances of each clip are counted as
 * playing. Play and PlayNotImportant spawn from the pool, position the source, and register it in
 * one of two places. With a positive timeout it goes to _currentTimeouts as a countdown; otherwise
 * it goes to _currentPlayables and is reclaimed once it stops. Tick hands finished entries back to
 * the pool and lowers the per-clip count. Between Initialize and Dispose,
 * AudioSettingsUpdatedSignal values are written to the two mixers in decibels.
 */
using System;
using System.Collections.Generic;
using Game.Systems.AudioSettings.Signals;
using UnityEngine;
using UnityEngine.Audio;
using Zenject;

namespace Game.Managers.AudioManager
{
    public class AudioManager : ITickable, IInitializable, IDisposable
    {
        /// <summary>
        /// Net count per clip, raised by every Play and PlayNotImportant call and lowered when Tick
        /// releases an instance; the cap of 5 in both play methods reads it.
        /// </summary>
        private readonly Dictionary<AudioClip, int> _currentCounts = new Dictionary<AudioClip, int>();
        private readonly List<PlayableAudio> _currentPlayables = new List<PlayableAudio>();
        /// <summary>
        /// Timeout is a class, so Tick can lower Value through the indexer while enumerating
        /// without changing the dictionary itself.
        /// </summary>
        private readonly Dictionary<PlayableAudio, Timeout> _currentTimeouts = new Dictionary<PlayableAudio, Timeout>();
        private readonly PlayableAudio.Pool _playablePool;
        private readonly SignalBus _signalBus;

        private readonly AudioMixerGroup _soundMixer;
        private readonly AudioMixerGroup _musicMixer;

        public AudioManager(PlayableAudio.Pool playablePool,
            [Inject(Id = "SoundMixer")] AudioMixerGroup soundMixer,
            [Inject(Id = "MusicMixer")] AudioMixerGroup musicMixer,
            SignalBus signalBus)
        {
            _playablePool = playablePool;
            _soundMixer = soundMixer;
            _musicMixer = musicMixer;
            _signalBus = signalBus;
        }

        public void Dispose()
        {
            _signalBus.TryUnsubscribe<AudioSettingsUpdatedSignal>(OnAudioSettingsUpdated);
        }

        public void Initialize()
        {
            _signalBus.Subscribe<AudioSettingsUpdatedSignal>(OnAudioSettingsUpdated);
        }

        public void Tick()
        {
            // Releases at most one expired entry per frame: removing from the dictionary during
            // enumeration would break the loop, so it breaks right after Remove.
            foreach (var kvp in _currentTimeouts)
            {
                _currentTimeouts[kvp.Key].Value -= Time.deltaTime;
                if (_currentTimeouts[kvp.Key].Value < 0.0f)
                {
                    DecreaseCounts(kvp.Key.GetClip());
                    _playablePool.Despawn(kvp.Key);
                    _currentTimeouts.Remove(kvp.Key);
                    break;
                }
            }

            // Likewise releases at most one stopped playable per frame; the return leaves before
            // the modified list would be enumerated again.
            foreach (var playableAudio in _currentPlayables)
            {
                if (!playableAudio.IsPlaying())
                {
                    DecreaseCounts(playableAudio.GetClip());
                    _playablePool.Despawn(playableAudio);
                    _currentPlayables.Remove(playableAudio);
                    return;
                }
            }
        }

        /// <summary>
        /// Not tracked or counted here, so the caller owns the instance and hands it back through
        /// ReleasePlayable.
        /// </summary>
        public PlayableAudio SpawnPlayable(AudioClip audioClip, EPlayMode playMode)
        {
            var playableAudio = _playablePool.Spawn(audioClip);
            playableAudio.SetMode(playMode);
            return playableAudio;
        }

        public void ReleasePlayable(PlayableAudio playable)
        {
            _playablePool.Despawn(playable);
        }

        public void IncreaseCount(AudioClip clip)
        {
            if (_currentCounts.TryGetValue(clip, out var count))
            {
                _currentCounts[clip] = count + 1;
            }
            else
            {
                _currentCounts[clip] = 1;
            }
        }

        /// <summary>
        /// A clip that was never counted is set to 0 here rather than going negative.
        /// </summary>
        public void DecreaseCounts(AudioClip clip)
        {
            if (_currentCounts.TryGetValue(clip, out var count))
            {
                _currentCounts[clip] = count - 1;
            }
            else
            {
                _currentCounts[clip] = 0;
            }
        }

        public int GetPlayingCount(AudioClip clip)
        {
            if (_currentCounts.TryGetValue(clip, out var count)) return count;
            return 0;
        }

        /// <summary>
        /// Returns null and spawns nothing once 5 or more of this clip are counted, so callers must
        /// check the result. A positive timeout releases the source after that many seconds;
        /// otherwise it is released once it stops playing.
        /// </summary>
        public PlayableAudio PlayNotImportant(AudioClip audioClip, EPlayMode playMode, float timeout, Vector2 position,
            float pitch = 1f)
        {
            if (GetPlayingCount(audioClip) < 5)
            {
                var playableAudio = _playablePool.Spawn(audioClip);
                playableAudio.SetMode(playMode);
                playableAudio.transform.position = position;

                if (timeout > 0.0f)
                {
                    _currentTimeouts.Add(playableAudio, new Timeout() {Value = timeout});
                }
                else
                {
                    _currentPlayables.Add(playableAudio);
                }

                playableAudio.Play();
                // Pitch is applied after Play, and the pool resets it to 1 on each spawn.
                playableAudio.SetPitch(pitch);
                IncreaseCount(audioClip);
                return playableAudio;
            }

            return null;
        }

        /// <summary>
        /// Unlike PlayNotImportant, this always spawns, registers and counts the instance but
        /// starts playback only below 5. An unstarted source in _currentPlayables reports not
        /// playing and is released on a later Tick.
        /// </summary>
        public PlayableAudio Play(AudioClip audioClip, EPlayMode playMode, float timeout, Vector2 position)
        {
            var playableAudio = _playablePool.Spawn(audioClip);
            playableAudio.SetMode(playMode);
            playableAudio.transform.position = position;

            if (timeout > 0.0f)
            {
                _currentTimeouts.Add(playableAudio, new Timeout() {Value = timeout});
            }
            else
            {
                _currentPlayables.Add(playableAudio);
            }

            if (GetPlayingCount(audioClip) < 5)
            {
                playableAudio.Play();
            }

            IncreaseCount(audioClip);
            return playableAudio;
        }

        /// <summary>
        /// Converts linear volume to decibels as 20*log10(val), so 1 gives 0 dB and 0.5 about -6
        /// dB. Any magnitude under 0.1, including 0 where the log has no finite value, goes to the
        /// -80 dB floor; for example, 0.05 gives -80 rather than about -26.
        /// </summary>
        float ConvertFloatToDB(float val)
        {
            float db = Mathf.Log10(val) * 20;
            if (Math.Abs(val) < 0.1) db = -80f;
            return db;
        }

        private void OnAudioSettingsUpdated(AudioSettingsUpdatedSignal signal)
        {
            // A disabled channel goes straight to -80 dB whatever its volume value is; the
            // parameter names must match those exposed on the mixer assets.
            _soundMixer.audioMixer.SetFloat("soundVolume",
                signal.SoundEnabled ? ConvertFloatToDB(signal.SoundVolume): -80f);
            float soundVolume = 0f;
            _soundMixer.audioMixer.GetFloat("soundVolume", out soundVolume);
            
            _musicMixer.audioMixer.SetFloat("musicVolume",
                signal.MusicEnabled ? ConvertFloatToDB(signal.MusicVolume) : -80f);
            
        }

        public enum EPlayMode
        {
            Single,
            Loop
        }

        internal class Timeout
        {
            public float Value;
        }
    }
}
