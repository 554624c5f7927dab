/*
 * Shows a pooled health bar over an entity and keeps it in step with replicated health, kill and
 * level data, friend status, GUI visibility and alpha. For the local player it also shows stamina.
 * On spawn a bar is taken from the pool and given its stamina display, full progress and friend
 * color; despawn, Hide and Dispose return it. Each handler that writes to the bar first checks
 * that one is held, so data arriving while despawned is dropped. Stamina values come through the
 * signal bus rather than through the entity.
 */
using System;
using DG.Tweening;
using Game.Managers.EntityManager.Entities.Classes;
using Game.Managers.StaminaManager;
using Game.UI.Health;
using ServerDefinitions;
using UnityEngine;
using Zenject;

namespace Game.Managers.EntityManager.Entities.Components
{
    public class HealthComponent : IDisposable, IGUIComponent, IComponent
    {
        private readonly IEntity _entity;
        private readonly UIHealth.Pool _healthPool;
        private float _currentHealth;
        private bool _enabled;
        private float _maxHealth;
        private UIHealth _uiHealth;
        private SignalBus _signalBus;
        private StaminaManager.StaminaManager _staminaManager;

        /// <summary>
        /// When set, the experience level is shown as a skull badge.
        /// </summary>
        private readonly bool _skullForExp;

        private bool _visibility = true;

        public HealthComponent(UIHealth.Pool healthPool, IEntity entity, SignalBus signalBus, StaminaManager.StaminaManager staminaManager, bool skullForExp = false)
        {
            _staminaManager = staminaManager;
            _skullForExp = skullForExp;
            _signalBus = signalBus;
            _healthPool = healthPool;
            _entity = entity;
            _entity.GetReplicationHandler().ExperienceReplicationHandler += OnExperienceReplicated;
            _entity.GetReplicationHandler().HealthReplicationHandler += OnHealthReplicated;
            _entity.GetReplicationHandler().KillCounterReplicationHandler += OnKillCounterReplicated;

            _entity.ReinitializeHandler += OnSpawned;
            _entity.DespawnedHandler += OnDespawned;

            _entity.FriendStatusChangedSignal += OnFriendStatusChanged;
            _entity.UpdateGUIVisibility += SetVisibility;
            _entity.UpdateGUIAlpha += SetAlpha;
            _signalBus.Subscribe<StaminaUpdatedSignal>(OnStaminaUpdated);
        }

        private void OnExperienceReplicated(ExperienceComponentRepl obj)
        {
            if (obj.Level != null && _skullForExp && _uiHealth != null)
            {
                // Level 1 gives badge 0 and level 3 gives badge 2.
                _uiHealth.SetSkullExpBadge(obj.Level.Value - 1);
            }
        }

        private void OnStaminaUpdated(StaminaUpdatedSignal obj)
        {
            // The stamina signal is global, so each health bar acts on it only if its entity is
            // the local player.
            if (_entity.GetIsLocalPlayer() && _uiHealth != null)
            {
                _uiHealth.SetStaminaValue(obj.Value);
            }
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
            if (_uiHealth != null)
            {
                _healthPool.Despawn(_uiHealth);
                _uiHealth = null;
            }

            _entity.GetReplicationHandler().ExperienceReplicationHandler -= OnExperienceReplicated;
            _entity.GetReplicationHandler().HealthReplicationHandler -= OnHealthReplicated;
            _entity.GetReplicationHandler().KillCounterReplicationHandler -= OnKillCounterReplicated;

            _entity.ReinitializeHandler -= OnSpawned;
            _entity.DespawnedHandler -= OnDespawned;

            _entity.UpdateGUIVisibility -= SetVisibility;
            _entity.UpdateGUIAlpha -= SetAlpha;
            _signalBus.Unsubscribe<StaminaUpdatedSignal>(OnStaminaUpdated);
        }

        public void SetVisibility(bool flag)
        {
            _visibility = flag;
            UpdateState();
        }

        public void SetAlpha(float alpha)
        {
            if (_uiHealth != null)
            {
                _uiHealth.SetAlpha(alpha);
            }
        }

        private void OnKillCounterReplicated(KillCounterComponentRepl obj)
        {
            if (obj.KillBadge != null)
            {
                if (_uiHealth != null)
                {
                    _uiHealth.SetSkullBadge(obj.KillBadge.Value);
                }
            }
        }

        private void OnFriendStatusChanged()
        {
            if (_entity != null && _uiHealth != null)
            {
                // A friend status change re-checks the local player flag and reads the current
                // stamina from the manager, since no signal may be pending.
                if (_entity.GetIsLocalPlayer())
                {
                    _uiHealth.ToggleStamina(true);
                    _uiHealth.SetStaminaValue(_staminaManager.GetCurrentValue());
                }
                else
                {
                    _uiHealth.ToggleStamina(false);
                }

                UpdateColor();
            }
        }

        private void UpdateState()
        {
            if (_uiHealth != null)
            {
                // The bar shows only when the entity is spawned and GUI visibility is on.
                _uiHealth.gameObject.SetActive(_visibility && _enabled);
            }
        }

        private void OnDespawned()
        {
            if (_uiHealth != null)
            {
                _healthPool.Despawn(_uiHealth);
                _uiHealth = null;
            }

            _enabled = false;
            UpdateState();
        }

        private void OnHealthReplicated(HealthComponentRepl obj)
        {
            if (_uiHealth != null)
            {
                // Health and max health arrive independently and the last value of each is kept,
                // so an update with only Health 30 and a stored max of 120 still gives progress
                // 0.25.
                if (obj.Health != null)
                {
                    _currentHealth = obj.Health.Value;
                }

                if (obj.MaxHealth != null)
                {
                    _maxHealth = obj.MaxHealth.Value;
                }

                _uiHealth.SetProgress(_currentHealth / _maxHealth);
            }
        }

        private void OnSpawned()
        {
            _uiHealth = _healthPool.Spawn(_entity);
            // Stamina shows only on the local player's bar and is seeded from the manager, because
            // the next signal may come later.
            if (_entity.GetIsLocalPlayer())
            {
                _uiHealth.ToggleStamina(true);
                _uiHealth.SetStaminaValue(_staminaManager.GetCurrentValue());
            }
            else
            {
                _uiHealth.ToggleStamina(false);
            }

            _enabled = true;
            UpdateState();

            // The bar shows full until the first health replication.
            _uiHealth.SetProgress(1f);

            UpdateColor();
        }

        private void UpdateColor()
        {
            if (_uiHealth != null)
            {
                _uiHealth.SetFriend(_entity.GetIsFriend());
            }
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
