/*
 * Assembles a unit entity from components. Install resolves shared services from ParentContainer
 * and registers material animation, replication, Spine animation, damage effects, experience,
 * level display, tint, health, death, heal effects and optional audio, with later components
 * reusing earlier ones through _componentManager.Resolve. PostInstall then caches the animator,
 * and Reinitialize uses that cache to reset the attack type each time the entity is reused, so
 * Install and PostInstall must both have run before Reinitialize. Health bars and names are placed
 * through the two position methods.
 */
using Game.Effects.FXPlayer;
using Game.Managers.EntityManager.Entities.Classes;
using Game.Managers.EntityManager.Entities.Components;
using Game.Managers.ItemManager;
using Game.Managers.PingManager;
using Game.Managers.StaminaManager;
using Game.Systems.LocalizationSystem;
using Game.UI.Health;
using Game.UI.Name;
using Game.UI.UnitLevel;
using UnityEngine;
using Zenject;
using Game.Managers.InputManager;
using Spine.Unity;

namespace Game.Managers.EntityManager.Entities
{
    public class BaseUnit : BaseEntity, IHealthPositionProvider, INamePositionProvider
    {
        /// <summary>
        /// Filled in PostInstall and null until then, so Reinitialize depends on PostInstall having
        /// run first.
        /// </summary>
        private ICharacterAnimatorComponent _characterAnimator;
        
        /// <summary>
        /// Applied to the animator on every Reinitialize, after server-selected attack types are
        /// switched off.
        /// </summary>
        public int AttackType = 2;
        public float HealthOffset = 1f;
        public float NameOffset = 1.2f;
        /// <summary>
        /// Turned into a rotation around Z for transform replication; the default -90 gives
        /// Quaternion.Euler(0, 0, -90).
        /// </summary>
        public float RotationOffset = -90f;
        public SpineAnimationSettings SpineAnimationSettings;
        public GameObject DeathEffect;
        public GameObject HealFX;
        public GameObject HealReceiveFX;
        
        public virtual Vector3 GetHealthPosition() => transform.position + Vector3.down * HealthOffset;
        /// <summary>
        /// Places the name label NameOffset units above the pivot: at (0, 0, 0) with the default
        /// 1.2 it returns (0, 1.2, 0).
        /// </summary>
        public Vector3 GetNamePosition() => transform.position + Vector3.up * NameOffset;

        protected override void Install()
        {
            base.Install();

            var pingManager = ParentContainer.Resolve<PingManager.PingManager>();
            var inputManager = ParentContainer.Resolve<IInputManager>();
            var itemManager = ParentContainer.Resolve<ItemManager.ItemManager>();
            var healthPool = ParentContainer.Resolve<UIHealth.Pool>();
            var fxPlayer = ParentContainer.Resolve<FXPlayer>();
            var localeSystem = ParentContainer.Resolve<LocalizationSystem>();
            var unitLevelFactory = ParentContainer.Resolve<UIUnitLevel.Factory>();
            var signalBus = ParentContainer.Resolve<SignalBus>();
            var staminaManager = ParentContainer.Resolve<StaminaManager.StaminaManager>();
            
            _componentManager.Register(new MaterialAnimatorComponent(this));
            _componentManager.Register(new CharacterReplicationComponent(this));
            _componentManager.Register(new CharacterTransformReplicationComponent(
                this,
                Quaternion.Euler(0, 0, RotationOffset),
                pingManager,
                inputManager,
                _componentManager.Resolve<CharacterReplicationComponent>(),
                25f));
            // Registered with the ICharacterAnimatorComponent type, which is the type the death
            // component and PostInstall resolve it by.
            _componentManager.Register(new SpineCharacterAnimatorComponent(
                SpineAnimationSettings,
                GetComponent<SkeletonAnimation>(),
                this,
                0.3f,
                itemManager,
                _componentManager.Resolve<CharacterTransformReplicationComponent>(),
                fxPlayer,
                null), typeof(ICharacterAnimatorComponent));
            _componentManager.Register(new CharacterDamageEffectComponent(
                this,
                _componentManager.Resolve<MaterialAnimatorComponent>()));
            _componentManager.Register(new ExperienceComponent(this, 10, 0.9f, 1.1f));
            _componentManager.Register(new UnitLevelComponent(unitLevelFactory, this, localeSystem));
            _componentManager.Register(new CharacterTinterComponent(this, _componentManager.Resolve<MaterialAnimatorComponent>()));
            _componentManager.Register(new HealthComponent(healthPool, this, signalBus, staminaManager, false));
            // Needs the animator, health and unit level components registered above, so it has to
            // stay after all three.
            _componentManager.Register( new CharacterDeathComponent(
                this,
                _componentManager.Resolve<MaterialAnimatorComponent>(),
                fxPlayer,
                DeathEffect,
                null,
                _componentManager.Resolve<ICharacterAnimatorComponent>(),
                _componentManager.Resolve<HealthComponent>(),
                null,
                null,
                _componentManager.Resolve<UnitLevelComponent>(),
                3f
            ));
            _componentManager.Register(new HealEffectComponent(this, fxPlayer, HealFX, HealReceiveFX));
            
            if (EnableAudio)
            {
                _componentManager.Register(new EnemyAudioComponent(this, ParentContainer.Resolve<Game.Managers.AudioManager.AudioManager>()));
            }
        }

        protected override void PostInstall()
        {
            base.PostInstall();

            _characterAnimator = _componentManager.Resolve<ICharacterAnimatorComponent>();
        }

        /// <summary>
        /// p1 is passed straight to the base; afterwards the cached animator is told not to use a
        /// server-picked attack type and gets AttackType instead.
        /// </summary>
        public override void Reinitialize(ulong p1)
        {
            base.Reinitialize(p1);
            
            _characterAnimator.SetServerSelectAttackType(false);
            _characterAnimator.SetAttackType(AttackType);
        }
    }
}
