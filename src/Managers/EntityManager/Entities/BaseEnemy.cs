/*
 * Assembles an enemy character from components that share services resolved once from the parent
 * container. Install registers them in dependency order: replication, then transform replication
 * that reads it, material animation, the Spine animator, then movement, experience, damage effect,
 * health, an optional area attack, death and optional audio. Several registrations resolve earlier
 * ones from _componentManager, so moving a line above its dependency breaks the lookup.
 */
using Game.Effects.FXPlayer;
using Game.Managers.EntityManager.Entities.Components;
using Game.Managers.EntityManager.Entities.Classes;
using Game.Managers.InputManager;
using Game.Managers.ItemManager;
using Game.Managers.PingManager;
using Game.Managers.SpriteAtlasManager;
using Game.Managers.StaminaManager;
using Game.UI.Badges;
using Game.UI.Health;
using Game.UI.Name;
using UnityEngine;
using Zenject;
using Game.UI.TeamCrown;
using Game.UI.TeamLabel;

namespace Game.Managers.EntityManager.Entities
{
    public class BaseEnemy : BaseEntity, IHealthPositionProvider
    {
        public float HealthOffset = 1f;

        /// <summary>
        /// Places the health bar HealthOffset units below the entity: at position (2, 5, 0) with
        /// the default offset 1 it returns (2, 4, 0).
        /// </summary>
        public Vector3 GetHealthPosition()
        {
            return HealthOffset * Vector3.down + transform.position;
        }


        public GameObject AOEAttackEffect;
        public GameObject DeathEffect;
        public float RotationOffset;

        public SpineAnimationSettings SpineAnimationSettings;

        protected override void Install()
        {
            base.Install();

            PingManager.PingManager pingManager = ParentContainer.Resolve<PingManager.PingManager>();
            IInputManager inputManager = ParentContainer.Resolve<IInputManager>();
            ItemManager.ItemManager itemManager = ParentContainer.Resolve<ItemManager.ItemManager>();
            UIHealth.Pool healthPool = ParentContainer.Resolve<UIHealth.Pool>();
            FXPlayer fxPlayer = ParentContainer.Resolve<FXPlayer>();
            SignalBus signalBus = ParentContainer.Resolve<SignalBus>();
            StaminaManager.StaminaManager staminaManager = ParentContainer.Resolve<StaminaManager.StaminaManager>();

            _componentManager.Register(new CharacterReplicationComponent(this));
            // Resolves the CharacterReplicationComponent registered on the line above.
            _componentManager.Register(new CharacterTransformReplicationComponent(this, Quaternion.Euler(0, 0, RotationOffset),
                pingManager, inputManager, _componentManager.Resolve<CharacterReplicationComponent>(), 25f));
            
            _componentManager.Register(new MaterialAnimatorComponent(this));
            
            // The extra type argument is what the death component below uses to find this animator
            // through ICharacterAnimatorComponent; the animator also takes the transform
            // replication component, so it must come after it.
            _componentManager.Register(new SpineCharacterAnimatorComponent(SpineAnimationSettings,
                GetComponent<Spine.Unity.SkeletonAnimation>(), this, 0.3f, itemManager,
                _componentManager.Resolve<CharacterTransformReplicationComponent>(), fxPlayer, null), typeof(ICharacterAnimatorComponent));
            
            // Looks the animator up by its concrete type, so it must follow that registration.
            _componentManager.Register(new MovementTypeComponent(this, _componentManager.Resolve<SpineCharacterAnimatorComponent>()));
            _componentManager.Register(new ExperienceComponent(this, 3, 0.9f, 1.1f));
            _componentManager.Register(new CharacterDamageEffectComponent(this, _componentManager.Resolve<MaterialAnimatorComponent>()));
            _componentManager.Register(new HealthComponent(healthPool, this, signalBus, staminaManager, true));

            // The area-attack component exists only for prefabs with an AOEAttackEffect assigned.
            if (AOEAttackEffect != null)
            {
                _componentManager.Register(new AOEAttackComponent(this, fxPlayer, AOEAttackEffect, ParentContainer.Resolve<CameraFollowManager.CameraFollowManager>()));
            }

            // The null arguments sit where BasePlayer passes badge, name and team components; the
            // material animator, animator and health must be registered above.
            _componentManager.Register(new CharacterDeathComponent(this, _componentManager.Resolve<MaterialAnimatorComponent>(),
                fxPlayer, DeathEffect, null,
                _componentManager.Resolve<ICharacterAnimatorComponent>(), _componentManager.Resolve<HealthComponent>(), null, null, null,
                3f));
            
            if (EnableAudio == true)
            {
                _componentManager.Register(new EnemyAudioComponent(this, ParentContainer.Resolve<AudioManager.AudioManager>()));
            }
        }
    }
}
