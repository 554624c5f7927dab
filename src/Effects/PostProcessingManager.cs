/*
 * Keeps the scene's post-process volumes in a dictionary keyed by Animator.StringToHash of each
 * volume's object name. Whenever settings change it turns every volume except the "night" one on
 * or off by quality level, and it tweens volume weights on request. Callers address a volume by
 * the hash of its name, and hashes with no volume are ignored.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Game.Managers.SettingsManager;
using UnityEngine.Rendering.PostProcessing;
using Zenject;

namespace Game.Effects
{
    public class PostProcessingManager: IDisposable
    {
        private readonly SettingsManager _settingsManager;
        private readonly SignalBus _signalBus;
        private readonly int _nightVolume = UnityEngine.Animator.StringToHash("night");
        private readonly Dictionary<int, PostProcessVolume> _volumes = new Dictionary<int, PostProcessVolume>();
        
        public PostProcessingManager(
            PostProcessVolume[] postProcessVolumes,
            SettingsManager settingsManager,
            SignalBus signalBus
        )
        {
            _settingsManager = settingsManager;
            _signalBus = signalBus;
            
            foreach (var v in postProcessVolumes)
            {
                // Dictionary.Add throws on a repeated key, so volume names must be unique and must
                // not collide by hash.
                _volumes.Add(UnityEngine.Animator.StringToHash(v.name), v);
            }

            _signalBus.Subscribe<SettingsUpdatedSignal>(OnSettingsUpdated);
            // Applies the current quality once at construction, since the subscription only reacts
            // to later changes.
            OnSettingsUpdated();
        }

        public void Dispose()
        {
            _signalBus.Unsubscribe<SettingsUpdatedSignal>(OnSettingsUpdated);
        }
        
        private void OnSettingsUpdated()
        {
            foreach (var v in _volumes)
            {
                if (v.Key != _nightVolume)
                {
                    // Quality level 0 disables these volumes and any higher level enables them;
                    // the night volume keeps whatever state it had.
                    v.Value.enabled = _settingsManager.QualityLevel > 0;
                }
            }
        }
        
        public PostProcessVolume GetVolume(int hash)
        {
            return _volumes.ContainsKey(hash) ? _volumes[hash] : null;
        }

        public void SetWeight(int hash, float weight)
        {
            if (_volumes.ContainsKey(hash))
            {
                var volume = _volumes[hash];
                // Tweens the weight from its current value to the target over 3 seconds; Enable
                // and Disable below do the same toward 1 and 0 over 1 second.
                DOTween.To(() => volume.weight, x => volume.weight = x, weight, 3f); // magic 3
            }
        }
        
        public void Enable(int hash)
        {
            if (_volumes.ContainsKey(hash))
            {
                var volume = _volumes[hash];
                DOTween.To(() => volume.weight, x => volume.weight = x, 1f, 1f); // magic 1
            }
        }

        public void Disable(int hash)
        {
            if (_volumes.ContainsKey(hash))
            {
                var volume = _volumes[hash];
                DOTween.To(() => volume.weight, x => volume.weight = x, 0f, 1f); // magic 1
            }
        }
    }
}
