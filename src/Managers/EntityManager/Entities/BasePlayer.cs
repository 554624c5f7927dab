/*
 * Assembles a player character. Install resolves shared services and UI pools from the container
 * and sets up equipment visuals. It then registers health, name, experience, badge, spray,
 * grappling, replication, animation, equipment, appearance, damage, hat, team, shield, death and
 * visibility components, plus audio when enabled. The position getters implement the provider
 * interfaces used by overhead UI, stacking the team label and crown above the name and the badge
 * below the health bar.
 */
using Game.Classes.EquipSystem;
using Game.Effects.FXPlayer;
using Game.Managers.AudioManager;
using Game.Managers.EntityManager.Entities.Components;
using Game.Managers.EntityManager.Entities.Classes;
using Game.Managers.EntityManager.Entities.Hats;
using Game.Managers.EntityManager.Entities.Shield;
using Game.Managers.InputManager;
using Game.Managers.ItemManager;
using Game.Managers.PingManager;
using Game.Managers.SkinManager;
using Game.Managers.SpriteAtlasManager;
using Game.Managers.StaminaManager;
using Game.Systems.GameSettingsSystem;
using Game.UI.Badges;
using Game.UI.Health;
using Game.UI.Name;
using ServerDefinitions;
using Spine.Unity;
using UnityEngine;
using Zenject;
using Game.UI.TeamCrown;
using Game.UI.TeamLabel;

namespace Game.Managers.EntityManager.Entities
{
    public class BasePlayer : BaseEntity, IHealthPositionProvider, ITeamLabelPositionProvider, ITeamCrownPositionProvider, INamePositionProvider, IBadgePositionProvider
    {
        public float HealthOffset = 1f;
        public float NameOffset = 1.2f;
        public float TeamOffset = 0.4f;

        public SpineAnimationSettings SpineAnimationSettings;
        public GameObject DeathEffect;
        public GameObject DodgeFX;
        public GameObject HealFX;
        public GameObject HealReceiveFX;
        public GameObject SprayEffect;

        /// <summary>
        /// Built on GetHealthPosition, so it follows any override: with the default HealthOffset of
        /// 1 the badge sits 1.73 units below the entity.
        /// </summary>
        public Vector3 GetBadgePosition()
        {
            return GetHealthPosition() + Vector3.down * 0.73f;
        }

        /// <summary>
        /// Virtual so a subclass can move the health bar; the badge moves with it.
        /// </summary>
        public virtual Vector3 GetHealthPosition()
        {
            return transform.position + Vector3.down * HealthOffset;
        }

        public Vector3 GetNamePosition()
        {
            return transform.position + Vector3.up * NameOffset;
        }

        /// <summary>
        /// The overhead stack is chained: name at NameOffset, label TeamOffset above that, crown
        /// 0.2 above the label. With the defaults 1.2 and 0.4 that gives y offsets of +1.2, +1.6
        /// and +1.8.
        /// </summary>
        public Vector3 GetTeamCrownPosition()
        {
            return GetTeamLabelPosition() + Vector3.up * 0.2f;
        }

        public Vector3 GetTeamLabelPosition()
        {
            return GetNamePosition() + Vector3.up * TeamOffset;
        }

        protected override void Install()
        {
            base.Install();

            var pingManager = ParentContainer.Resolve<PingManager.PingManager>();
            var inputManager = ParentContainer.Resolve<IInputManager>();
            var itemManager = ParentContainer.Resolve<ItemManager.ItemManager>();
            var healthPool = ParentContainer.Resolve<UIHealth.Pool>();
            var namePool = ParentContainer.Resolve<UIName.Pool>();
            var teamLabelPool = ParentContainer.Resolve<UITeamLabel.Pool>();
            var teamCrownPool = ParentContainer.Resolve<UITeamCrown.Pool>();
            var fxPlayer = ParentContainer.Resolve<FXPlayer>();
            GameSettingsSystem gameSettings = ParentContainer.Resolve<GameSettingsSystem>();
            var hatsFactory = ParentContainer.Resolve<HatsFactory>();
            var badgeFactory = ParentContainer.Resolve<UIBadgeContainer.Factory>();
            var shieldManager = ParentContainer.Resolve<ShieldManager>();
            var signalBus = ParentContainer.Resolve<SignalBus>();
            var staminaManager = ParentContainer.Resolve<StaminaManager.StaminaManager>();
            var entityManager = ParentContainer.Resolve<EntityManager>();
            var grapplingHookRopePool = ParentContainer.Resolve<Rope.Pool>();
            var skinManager = ParentContainer.Resolve<SkinManager.SkinManager>();

            // Hands the hats factory to a component already on the prefab rather than registering
            // it with _componentManager; CharacterHatComponent below receives the same component.
            GetComponent<EquipGameObjectVisualsComponent>().Construct(hatsFactory, this);
            
            _componentManager.Register(new HealEffectComponent(this, fxPlayer, HealFX, HealReceiveFX));
            // Registered early because CharacterDeathComponent resolves it further down.
            _componentManager.Register(new HealthComponent(healthPool, this, signalBus, staminaManager, false));
            
            _componentManager.Register(new NameComponent(namePool, this));
            _componentManager.Register(new ExperienceComponent(this, 50, 0.9f, 1.1f));
            _componentManager.Register(new BadgeComponent(badgeFactory, this));
            _componentManager.Register(new SprayComponent(this, fxPlayer, null, SprayEffect));
            _componentManager.Register(new GrapplingComponent(this, entityManager, grapplingHookRopePool));
            _componentManager.Register(new MaterialAnimatorComponent(this));
            _componentManager.Register(new CharacterReplicationComponent(this));
            // Must follow CharacterReplicationComponent, which it resolves from the manager.
            _componentManager.Register(new CharacterTransformReplicationComponent(this, Quaternion.Euler(0, 0, -90),
                pingManager, inputManager, _componentManager.Resolve<CharacterReplicationComponent>(), 25f));
            
            // The type argument lets the equipment and death components resolve this animator
            // through ICharacterAnimatorComponent; DodgeFX fills the slot that enemies leave null.
            _componentManager.Register(new SpineCharacterAnimatorComponent(SpineAnimationSettings,
                GetComponent<SkeletonAnimation>(),
                this, 0.3f, itemManager, _componentManager.Resolve<CharacterTransformReplicationComponent>(), fxPlayer,
                DodgeFX), typeof(ICharacterAnimatorComponent));
            
            // Equipment comes before appearance, shield and character audio, which all resolve it.
            _componentManager.Register(new CharacterEquipmentComponent(this, itemManager, shieldManager,
                GetComponent<EquipSystem>(), _componentManager.Resolve<ICharacterAnimatorComponent>(),
                GetComponent<EquipColorComponent>()));
            
            // Also resolves NameComponent, registered near the top.
            _componentManager.Register(new AppearanceComponent(this, GetComponent<EquipColorComponent>(),
                GetComponent<EquipSkinComponent>(),
                skinManager, GetComponent<EquipsVisualsComponent>(),
                _componentManager.Resolve<CharacterEquipmentComponent>(),
                _componentManager.Resolve<NameComponent>(), gameSettings));

            _componentManager.Register(new CharacterDamageEffectComponent(this, _componentManager.Resolve<MaterialAnimatorComponent>()));
            
            _componentManager.Register(new CharacterHatComponent(this, GetComponent<EquipGameObjectVisualsComponent>()));

            _componentManager.Register(new TeamComponent(teamLabelPool, this, teamCrownPool));

            _componentManager.Register(new CharacterShieldComponent(this, itemManager,
                _componentManager.Resolve<CharacterEquipmentComponent>()));

            // Depends on most earlier registrations, resolving the material animator, badge,
            // animator, health, name and team components, so it has to stay below all of them.
            _componentManager.Register(new CharacterDeathComponent(this,
                _componentManager.Resolve<MaterialAnimatorComponent>(), fxPlayer, DeathEffect,
                _componentManager.Resolve<BadgeComponent>(),
                _componentManager.Resolve<ICharacterAnimatorComponent>(),
                _componentManager.Resolve<HealthComponent>(), _componentManager.Resolve<NameComponent>(), _componentManager.Resolve<TeamComponent>(), null, 3f));

            // Resolves the material animator and hat component registered above.
            _componentManager.Register(new VisibilityComponent(this, _componentManager.Resolve<MaterialAnimatorComponent>(),
                _componentManager.Resolve<CharacterHatComponent>()));


            // These are added on top of any base audio component from BaseEntity.Install, and both
            // are gated by the same EnableAudio flag.
            if (EnableAudio == true)
            {
                _componentManager.Register(new CharacterAudioComponent(this, ParentContainer.Resolve<AudioManager.AudioManager>(), _componentManager.Resolve<CharacterEquipmentComponent>()));
                _componentManager.Register(new SprayAudioComponent(this, ParentContainer.Resolve<AudioManager.AudioManager>()));
            }
        }
    }
}
