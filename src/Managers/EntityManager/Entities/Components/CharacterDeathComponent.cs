/*
 * Runs a character's death presentation when the replication handler raises a death event. It
 * schedules removal of the entity after the death timeout, fades the material out and plays an
 * optional effect at the death position. It also hides the name, health, team, badge and level
 * displays and freezes the animator. A reinitialize event restores full alpha so a reused entity
 * is visible again. Subscriptions are made in the constructor and removed in Dispose.
 */
using System;
using Game.Effects.FXPlayer;
using Game.Managers.EntityManager.Entities.Classes;
using UnityEngine;

namespace Game.Managers.EntityManager.Entities.Components
{
    public class CharacterDeathComponent : IDisposable, IComponent
    {
        private readonly GameObject _deathEffect;
        private readonly IEntity _entity;
        private readonly Game.Effects.FXPlayer.FXPlayer _fxPlayer;
        private readonly IMaterialAnimator _materialAnimator;
        private readonly BadgeComponent _badgeReplicationHandler;
        private readonly ICharacterAnimatorComponent _characterAnimatorComponent;
        /// <summary>
        /// Seconds before the entity manager removes the entity; the constructor's default is also
        /// 3.
        /// </summary>
        private readonly float _deathTimeout = 3f;
        private readonly HealthComponent _healthReplciationHandler;
        private readonly NameComponent _nameReplicationHandler;
        private readonly TeamComponent _teamReplicationHandler;
        private readonly UnitLevelComponent _unitLevelReplicationHandler;
        /// <summary>
        /// Fetched on first death and cached.
        /// </summary>
        private EntityManager _entityManager;

        public CharacterDeathComponent(
            IEntity entity,
            IMaterialAnimator materialAnimator,
            Game.Effects.FXPlayer.FXPlayer fxPlayer,
            GameObject deathEffect,
            BadgeComponent badgeReplicationHandler,
            ICharacterAnimatorComponent characterAnimatorComponent,
            HealthComponent healthReplciationHandler,
            NameComponent nameReplicationHandler,
            TeamComponent teamReplicationHandler,
            UnitLevelComponent unitLevelReplicationHandler,
            float deathTimeout = 3f)
        {
            _deathTimeout = deathTimeout;
            _deathEffect = deathEffect;
            _badgeReplicationHandler = badgeReplicationHandler;
            _characterAnimatorComponent = characterAnimatorComponent;
            _healthReplciationHandler = healthReplciationHandler;
            _nameReplicationHandler = nameReplicationHandler;
            _teamReplicationHandler = teamReplicationHandler;
            _unitLevelReplicationHandler = unitLevelReplicationHandler;

            _entity = entity;
            _materialAnimator = materialAnimator;
            _fxPlayer = fxPlayer;

            _entity.GetReplicationHandler()
                .DeathHandler += OnDeath;

            _entity.ReinitializeHandler += OnReset;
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
            _entity.GetReplicationHandler()
                .DeathHandler -= OnDeath;

            _entity.ReinitializeHandler -= OnReset;
        }

        private void OnReset()
        {
            _materialAnimator.SetAlpha(1f);
        }

        private void OnDeath()
        {
            if (_entityManager == null)
            {
                _entityManager = ((BaseEntity) _entity).GetEntityManager();
            }

            _entityManager.SetRemoveTimeout(_entity.GetId(), _deathTimeout);

            // Above 1 s the fade uses fixed timings. At 1 s or less it takes its timing from
            // _deathTimeout, e.g. a 0.5 s timeout passes 0.5 where 0.7 would be used, tying the
            // fade to the removal time.
            if (_deathTimeout > 1f)
            {
                _materialAnimator.FadeTo(0f, 0.7f, 0.3f);
            }
            else
            {
                _materialAnimator.FadeTo(0f, _deathTimeout, 0f);
            }

            if (_deathEffect != null)
            {
                // The effect gets a copy of the position at death, so it stays in place if the
                // transform moves afterwards; it is given 3 s.
                _fxPlayer.Play(_deathEffect, new VectorPositionProvider(_entity.GetTransform().position), 3f, null);
            }

            // Each display component is optional and skipped when null.
            _nameReplicationHandler?.Hide();
            _healthReplciationHandler?.Hide();
            _teamReplicationHandler?.Hide();
            _badgeReplicationHandler?.Hide();
            _unitLevelReplicationHandler?.Hide();
            // Stop sets the animator speed to 0; CharacterAnimatorComponent sets it back to 1 on
            // reinitialize.
            _characterAnimatorComponent?.Stop();
        }
    }
}
