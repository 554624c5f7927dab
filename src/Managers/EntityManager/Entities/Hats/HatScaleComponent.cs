/*
 * Scales a hat with level between 0.9 and 1.1 times its original scale. It listens for
 * LevelUpdatedSignal only while the hat is spawned: it subscribes on reinitialize and unsubscribes
 * on despawn. Those two events are hooked in the constructor and released in Dispose.
 */
using System;
using Game.Managers.LevelManager;
using Game.Managers.LevelManager.Signals;
using UnityEngine;
using Zenject;

namespace Game.Managers.EntityManager.Entities.Hats
{
    public class HatScaleComponent : IDisposable
    {
        protected BaseHat Hat;
        public ServerDefinitions.ItemType ItemType;
        private readonly BaseHat _hat;
        private readonly LevelManager.LevelManager _levelManager;
        private readonly Vector3 _originalScale = Vector3.one;
        private readonly SignalBus _signalBus;
        private readonly SpriteRenderer _spriteRenderer;
        private const int LevelMax = 50;
        private const float Max = 1.1f;
        private const float Min = 0.9f;

        public HatScaleComponent(BaseHat hat, SignalBus signalBus, LevelManager.LevelManager levelManager)
        {
            _hat = hat;
            _signalBus = signalBus;
            _levelManager = levelManager;
            _hat.DespawnedHandler += OnDespawned;
            _hat.ReinitializeHandler += OnReinitialize;
            // Captured once at construction, so each level scale applies to the prefab's scale and
            // never compounds.
            _originalScale = _hat.transform.localScale;
            _spriteRenderer = _hat.GetComponent<SpriteRenderer>();
        }

        public void Dispose()
        {
            _hat.DespawnedHandler -= OnDespawned;
            _hat.ReinitializeHandler -= OnReinitialize;
        }

        private void OnReinitialize()
        {
            // Matched by TryUnsubscribe on despawn, so each spawn holds one subscription.
            _signalBus.Subscribe<LevelUpdatedSignal>(OnLevelUpdated);
            if (_spriteRenderer != null)
                _spriteRenderer.color = Color.white;
        }

        private void OnLevelUpdated(LevelUpdatedSignal signal)
        {
            // Example: level 25 gives t = 0.5 and scale 0.9 + 0.5 × 0.2 = 1.0. Level 50 or above
            // clamps to 1.1, and level 0 or below to 0.9.
            var t = Mathf.Clamp01(signal.Level / (float)LevelMax);
            var scale = Min + t * (Max - Min);
            _hat.transform.localScale = scale * _originalScale;
        }

        public virtual void OnDespawned()
        {
            // TryUnsubscribe tolerates there being no active subscription, as after a despawn with
            // no matching reinitialize.
            _signalBus?.TryUnsubscribe<LevelUpdatedSignal>(OnLevelUpdated);
        }
    }
}
