/*
 * One pooled instance of a particle effect. OnSpawn stores the spawn settings and places the
 * object, and Play restarts every particle system it holds. LateUpdate then keeps the object on
 * its position and rotation providers, counts down an optional timeout that switches emission off,
 * and records whether any particles have appeared. IsPlaying uses that state so its owner can tell
 * when the effect has finished and return it to the pool.
 */
using System.Linq;
using Game.Helpers;
using UnityEngine;

namespace Game.Effects.FXPlayer
{
    public class FXPlayable : MonoBehaviour, ICustomPrefabPoolable<FXPlayable.Settings>
    {
        public class Settings
        {
            public IPositionProvider PositionProvider;
            public GameObject Prefab;
            public IRotationProvider RotationProvider;
            public float Timeout;
            public bool UseTimeout;
        }

        /// <summary>
        /// IsPlaying reports true for this many LateUpdates after Play, whatever the particle
        /// counts are.
        /// </summary>
        private const int SkipFrames = 15;
        private int _currentFrame = 0;
        private Settings _currentSettings;

        private bool _isParticlesCreated;
        private ParticleSystem[] _particleSystems;

        public Vector3 RotationOffset;

        public GameObject GetPrefab()
        {
            return _currentSettings.Prefab;
        }

        public void OnSpawn(Settings param)
        {
            _currentSettings = param;

            transform.position = _currentSettings.PositionProvider.GetPosition();

            if (_currentSettings.RotationProvider != null)
            {
                // Unlike LateUpdate, placement at spawn applies no RotationOffset; the offset
                // takes effect from the first LateUpdate.
                transform.rotation = _currentSettings.RotationProvider.GetRotation();
            }
        }

        public void OnDespawn()
        {
        }

        public void Awake()
        {
            // Includes particle systems on this object as well as on its children; the array is
            // cached once, so systems added later are not driven.
            _particleSystems = GetComponentsInChildren<ParticleSystem>();
        }

        public void Play()
        {
            _isParticlesCreated = false;
            _currentFrame = 0;
            foreach (var ps in _particleSystems)
            {
                // Clearing drops particles left from an earlier use of this pooled instance, and
                // emission is re-enabled because a timeout may have switched it off.
                ps.Clear(true);
                var emission = ps.emission;
                emission.enabled = true;
                ps.Play(true);
            }
        }

        public void Stop()
        {
            foreach (var ps in _particleSystems)
            {
                ps.Stop(true);
            }
        }

        public bool IsEmissionEnabled()
        {
            // Returns on the first iteration, so the result reflects only the first particle
            // system; with none it returns false.
            foreach (var ps in _particleSystems)
            {
                return ps.emission.enabled && ps.isPlaying;
            }

            return false;
        }

        public bool IsPlaying()
        {
            // After Play this stays true for 15 frames and until some system has shown a particle,
            // then turns false once the particle counts of all systems add up to zero; an effect
            // that never emits keeps reporting true.
            if (_currentFrame < SkipFrames || !_isParticlesCreated)
            {
                return true;
            }

            return _particleSystems.Sum(x => x.particleCount) > 0;
        }

        private void LateUpdate()
        {
            if (_currentSettings != null)
            {
                transform.position = _currentSettings.PositionProvider.GetPosition();
                if (_currentSettings.RotationProvider != null)
                {
                    transform.rotation = _currentSettings.RotationProvider.GetRotation() *
                                         Quaternion.Euler(RotationOffset);
                }

                if(_currentSettings.UseTimeout)
                {
                    var prevValue = _currentSettings.Timeout;
                    _currentSettings.Timeout -= Time.deltaTime;
                    // Fires once, on the frame Timeout crosses zero: with Timeout 0.5 and 0.25
                    // second frames, the second frame takes it to 0, emission stops, and live
                    // particles finish on their own.
                    if (prevValue > 0f && _currentSettings.Timeout <= 0f)
                    {
                        foreach (var ps in _particleSystems)
                        {
                            var emission = ps.emission;
                            emission.enabled = false;
                        }
                    }
                }

                // Capped at SkipFrames, so the counter stops growing once the grace period is
                // over.
                if (_currentFrame < SkipFrames)
                {
                    _currentFrame++;
                }

                if(!_isParticlesCreated)
                {
                    foreach (var ps in _particleSystems)
                    {
                        if (ps.particleCount > 0)
                        {
                            _isParticlesCreated = true;
                            break;
                        }
                    }
                }
            }
        }

        public void Clear()
        {
            foreach (var s in _particleSystems)
            {
                s.Clear(true);
            }
        }
    }
}
