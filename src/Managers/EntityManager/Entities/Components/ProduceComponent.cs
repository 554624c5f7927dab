/*
 * Displays a pooled production progress widget for an entity, driven by replicated producer data.
 * The widget is spawned on the entity's reinitialize event and returned to the pool on despawn,
 * Hide or Dispose. Replication updates that arrive while no widget is held are ignored entirely,
 * including their values. Visibility follows the entity's GUI visibility event, and alpha calls
 * have no effect here.
 */
using System;
using Game.Managers.EntityManager.Entities.Classes;
using Game.UI.Consume;
using Game.UI.Name;
using Game.UI.Produce;
using UnityEngine;
using Zenject;

namespace Game.Managers.EntityManager.Entities.Components
{
    public class ProduceComponent : IDisposable, IGUIComponent
    {
        private readonly IEntity _entity;
        private readonly UIProduce.Pool _producePool;
        /// <summary>
        /// These hold the last known count and maximum. They are kept across updates because each
        /// replication message may carry only some of the fields.
        /// </summary>
        private int _currentValue;
        private int _maxValue;

        private UIProduce _uiProducer;
        private bool _visibility = true;

        public ProduceComponent(UIProduce.Pool producePool, IEntity entity)
        {
            _producePool = producePool;
            _entity = entity;

            _entity.GetReplicationHandler().ProducerReplicationHandler += OnProducerReplicated;
            _entity.ReinitializeHandler += OnSpawned;
            _entity.DespawnedHandler += OnDespawned;
            _entity.UpdateGUIVisibility += SetVisibility;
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
            if (_uiProducer != null)
            {
                _producePool.Despawn(_uiProducer);
                _uiProducer = null;
            }

            _entity.GetReplicationHandler().ProducerReplicationHandler -= OnProducerReplicated;
            _entity.ReinitializeHandler -= OnSpawned;
            _entity.DespawnedHandler -= OnDespawned;
            _entity.UpdateGUIVisibility -= SetVisibility;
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
            if (_uiProducer != null)
                _uiProducer.gameObject.SetActive(_visibility);
        }

        private void OnDespawned()
        {
            if (_uiProducer != null)
            {
                _producePool.Despawn(_uiProducer);
                _uiProducer = null;
            }

            UpdateState();
        }

        private void OnProducerReplicated(ProducerComponentRepl obj)
        {
            if (_uiProducer != null)
            {
                // Each field is optional and only the ones present are applied. For example, a
                // message with just ItemCount 3, after an earlier maximum of 10, shows 3 of 10.
                if (obj.ItemType != null)
                {
                    _uiProducer.SetupIcon((ServerDefinitions.ItemType) obj.ItemType.Value);
                }

                if (obj.ItemCountMax != null)
                {
                    _maxValue = obj.ItemCountMax.Value;
                }

                if (obj.ItemCount != null)
                {
                    _currentValue = obj.ItemCount.Value;
                }

                // Progress is refreshed on every message, even when it carried only the icon.
                _uiProducer.UpdateProgress(_currentValue, _maxValue);
            }
        }

        private void OnSpawned()
        {
            _uiProducer = _producePool.Spawn(_entity);

            // The current visibility flag is applied straight away, so an entity hidden before
            // spawning gets a hidden widget.
            UpdateState();
        }

        public void Hide()
        {
            OnDespawned();
        }
    }
}
