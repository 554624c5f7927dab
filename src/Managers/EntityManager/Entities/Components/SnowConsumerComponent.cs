/*
 * Shows a pooled consumption widget and a row of bar sprites for an entity, driven by replicated
 * consumer progress. On the entity's reinitialize event a widget is taken from the pool with a
 * snowball icon and full progress. It is returned on despawn, Hide or Dispose. Progress updates
 * are ignored while no widget is held; otherwise the widget and the bar sprites are updated
 * together.
 */
using System;
using Game.Managers.EntityManager.Entities.Classes;
using Game.UI.Consume;
using Game.UI.Name;
using UnityEngine;
using Zenject;

namespace Game.Managers.EntityManager.Entities.Components
{
    public class SnowConsumerComponent : IDisposable, IGUIComponent
    {
        private readonly UIConsume.Pool _consumePool;
        private readonly IEntity _entity;
        private Sprite _barOffSprite;
        private Sprite _barOnSprite;
        /// <summary>
        /// The bar renderers in order. Index 0 is the first to light up as progress rises.
        /// </summary>
        private SpriteRenderer[] _bars;
        private float _currentHealth;
        private bool _enabled;
        private float _maxHealth;

        private UIConsume _uiConsumer;
        private bool _visibility = true;

        public SnowConsumerComponent(UIConsume.Pool consumePool, IEntity entity, Sprite barOffSprite, Sprite barOnSprite, SpriteRenderer[] bars)
        {
            _consumePool = consumePool;
            _entity = entity;
            _barOffSprite = barOffSprite;
            _barOnSprite = barOnSprite;
            _bars = bars;
            _entity.GetReplicationHandler().ConsumerReplicationHandler += OnConsumerReplicated;
            _entity.ReinitializeHandler += OnSpawned;
            _entity.DespawnedHandler += OnDespawned;
        }

        public bool IsTickable()
        {
            return false;
        }

        public bool IsLateTickable()
        {
            return false;
        }

        public void Initialize()
        {
        }

        public void Tick()
        {
        }

        public void LateTick()
        {
        }

        public void Dispose()
        {
            if (_uiConsumer != null)
            {
                _consumePool.Despawn(_uiConsumer);
                _uiConsumer = null;
            }

            _entity.GetReplicationHandler().ConsumerReplicationHandler -= OnConsumerReplicated;
            _entity.ReinitializeHandler -= OnSpawned;
            _entity.DespawnedHandler -= OnDespawned;
        }

        public void SetVisibility(bool flag)
        {
            _visibility = flag;
            UpdateState();
        }

        public void SetAlpha(float alpha)
        {
        }

        private void UpdateState()
        {
            if (_uiConsumer != null)
                _uiConsumer.gameObject.SetActive(_visibility && _enabled);
        }

        private void OnDespawned()
        {
            if (_uiConsumer != null)
            {
                _consumePool.Despawn(_uiConsumer);
                _uiConsumer = null;
            }

            _enabled = false;

            UpdateState();
        }

        private void OnConsumerReplicated(ConsumerComponentRepl obj)
        {
            if (_uiConsumer != null)
            {
                if (obj.Progress != null)
                {
                    _uiConsumer.SetProgress(obj.Progress.Value);
                    // Visibility is reapplied after each progress update.
                    UpdateState();

                    UpdateBarState(obj.Progress.Value);
                }
            }
        }

        private void UpdateBarState(float progressValue)
        {
            var threshold = 1f / _bars.Length;
            for (var i = 0; i < _bars.Length; i++)
            {
                // Bar i lights when progress exceeds i divided by the bar count. With 4 bars the
                // thresholds are 0, 0.25, 0.5 and 0.75, so progress 0.6 lights three bars and
                // progress 0 lights none. With an empty array the loop does not run.
                var barThreshold = (i * threshold);
                _bars[i].sprite = progressValue > barThreshold ? _barOnSprite : _barOffSprite;
            }
        }

        private void OnSpawned()
        {
            _uiConsumer = _consumePool.Spawn(_entity);
            _uiConsumer.SetIcon(ServerDefinitions.ItemType.Snowball);
            _enabled = true;

            UpdateState();

            // Progress starts full at 1.0. The bar sprites are not reset here and keep their last
            // state until the next progress replication.
            _uiConsumer.SetProgress(1.0f);
        }

        public void Hide()
        {
            OnDespawned();
        }
    }
}
