/*
 * Shows a fuel bar with a log icon above a fire entity and drives its fire and glow visuals from
 * replicated consumer progress. When the entity spawns, a bar is taken from the pool and the
 * visuals are reset to unlit. Despawn, Hide and Dispose return the bar. Each replicated progress
 * value updates the bar, scales the glow and the fire, and plays a flash effect when progress
 * rises above the last value seen. The bar is active only while both the GUI visibility flag and
 * the spawned flag are set.
 */
using System;
using DG.Tweening;
using Game.Effects.FXPlayer;
using Game.Managers.EntityManager.Entities.Classes;
using Game.UI.Consume;
using ServerDefinitions;
using UnityEngine;

namespace Game.Managers.EntityManager.Entities.Components
{
    public class FireConsumerComponent : IDisposable, IGUIComponent, IComponent
    {
        private readonly UIConsume.Pool _consumePool;
        private readonly IEntity _entity;
        private readonly FXPlayer _fxPlayer;
        private float _currentHealth;
        private bool _enabled;
        private FXPlayable _fire;
        private FXPlayable _flashFX;
        private Transform _glowTransform;
        private float _maxHealth;
        private float _previousProgress;
        private UIConsume _uiConsumer;

        /// <summary>
        /// Set from outside through SetVisibility and combined with _enabled in UpdateState, so
        /// hiding the GUI does not lose the spawned state.
        /// </summary>
        private bool _visibility = true;

        public FireConsumerComponent(UIConsume.Pool consumePool, IEntity entity, FXPlayer fxPlayer, FXPlayable fire, FXPlayable flashFX, Transform glowTransform)
        {
            _consumePool = consumePool;
            _entity = entity;
            _fxPlayer = fxPlayer;
            _fire = fire;
            _flashFX = flashFX;
            _glowTransform = glowTransform;

            // Each subscription made here is removed again in Dispose.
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
            {
                // The bar shows only when the entity is spawned and GUI visibility is on.
                _uiConsumer.gameObject.SetActive(_visibility && _enabled);
            }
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
            // Replication that arrives while no bar is held, before spawn or after despawn, is
            // dropped entirely, fire visuals included.
            if (_uiConsumer != null)
            {
                if (obj.Progress != null)
                {
                    _uiConsumer.SetProgress(obj.Progress.Value);

                    // A rise, such as 0.4 after 0.3, plays the flash; an equal or lower value does
                    // not.
                    if (obj.Progress.Value > _previousProgress)
                    {
                        FlashFire();
                    }

                    _previousProgress = obj.Progress.Value;
                    UpdateFireState(obj.Progress.Value);
                }
            }
        }

        private void UpdateFireState(float progressValue)
        {
            // Progress below 0.01 counts as a fire that is out.
            if (progressValue < 0.01f)
            {
                _glowTransform.gameObject.SetActive(false);
                _fire.Stop();
            }
            else
            {
                _glowTransform.gameObject.SetActive(true);
                // Glow scale grows linearly from 0.5 at progress 0 to 3.0 at progress 1; progress
                // 0.2 gives 1.0.
                _glowTransform.localScale = Vector3.one * (0.5f + progressValue * 2.5f);

                // Starts the fire only when emission is off, so a fire that is already burning is
                // not restarted on every update.
                if (!_fire.IsEmissionEnabled())
                {
                    _fire.Play();
                }

                // Fire scale runs from 0.5 to 2.0; progress 0.5 gives 1.25.
                _fire.transform.localScale = Vector3.one * (0.5f + progressValue * 1.5f);
            }
        }

        private void FlashFire()
        {
            _fxPlayer.Play(_flashFX.gameObject, new VectorPositionProvider(_entity.GetTransform().position));
        }

        private void OnSpawned()
        {
            _uiConsumer = _consumePool.Spawn(_entity);
            _uiConsumer.SetIcon(ItemType.Log);
            _enabled = true;
            UpdateState();

            // The bar starts full, but the fire and glow stay off until the first replicated
            // progress sets them.
            _uiConsumer.SetProgress(1f);
            _glowTransform.gameObject.SetActive(false);
            _fire.Stop();
        }

        /// <summary>
        /// Takes the same path as despawn: the bar goes back to the pool and the component counts
        /// as not spawned.
        /// </summary>
        public void Hide()
        {
            OnDespawned();
        }
    }
}
