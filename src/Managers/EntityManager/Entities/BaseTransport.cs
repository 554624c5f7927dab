/*
 * Builds a vehicle entity out of components when it is installed: it pulls shared services from
 * ParentContainer, then registers transform replication, sprite animation, damage flashes, health,
 * the wheels and exhaust particles, and death handling with its component manager. Later
 * registrations look up earlier ones through _componentManager.Resolve, so the order of the
 * Register calls matters. Health bars are placed through GetHealthPosition.
 */
using Game.Effects.FXPlayer;
using Game.Managers.EntityManager.Entities.Components;
using Game.Managers.PingManager;
using Game.Managers.StaminaManager;
using Game.UI.Health;
using UnityEngine;
using Zenject;

namespace Game.Managers.EntityManager.Entities
{
    public class BaseTransport : BaseEntity, IHealthPositionProvider
    {
        public float HealthOffset = 1f;
        public GameObject DeathEffect;
        public Transform FrontLeftWheel;
        public Transform FrontRightWheel;
        public Transform RearLeftWheel;
        public Transform RearRightWheel;
        public ParticleSystem Tube;
        public ParticleSystem TubeAdditional;
        
        /// <summary>
        /// Places the health bar HealthOffset units below the pivot: at (2, 5, 0) with the default
        /// 1 it returns (2, 4, 0).
        /// </summary>
        public Vector3 GetHealthPosition() => transform.position + Vector3.down * HealthOffset;

        protected override void Install()
        {
            base.Install();

            var pingManager = ParentContainer.Resolve<PingManager.PingManager>();
            var healthPool = ParentContainer.Resolve<UIHealth.Pool>();
            var fxPlayer = ParentContainer.Resolve<FXPlayer>();
            var signalBus = ParentContainer.Resolve<SignalBus>();
            var staminaManager = ParentContainer.Resolve<StaminaManager.StaminaManager>();
            
            _componentManager.Register(new DynamicTransformReplicationComponent(this, Quaternion.identity, pingManager, 10f, true));
            _componentManager.Register(new SpriteMaterialAnimatorComponent(this));
            // Takes the sprite animator registered on the line above, so this registration must
            // stay after that one.
            _componentManager.Register(new CharacterDamageEffectComponent(
                this,
                _componentManager.Resolve<SpriteMaterialAnimatorComponent>()));
            _componentManager.Register(new HealthComponent(healthPool, this, signalBus, staminaManager, false));
            // Each wheel and particle field goes through Unity's overloaded null check, so a
            // missing or destroyed object reaches the component as a plain C# null.
            _componentManager.Register(new TransportComponent(this,
                FrontLeftWheel != null ? FrontLeftWheel : null,
                FrontRightWheel != null ? FrontRightWheel : null,
                RearLeftWheel != null ? RearLeftWheel : null,
                RearRightWheel != null ? RearRightWheel : null,
                Tube != null ? Tube : null,
                TubeAdditional != null ? TubeAdditional : null));
            // The death part gets the same health part registered above. deathTimeout 0.2f is its
            // delay before death completes.
            _componentManager.Register(new CharacterDeathComponent(
                this,
                _componentManager.Resolve<SpriteMaterialAnimatorComponent>(),
                fxPlayer,
                DeathEffect,
                null,
                null,
                _componentManager.Resolve<HealthComponent>(),
                null,
                null,
                null,
                deathTimeout: 0.2f));

            // Audio is added only when the inherited EnableAudio flag is set; without it the
            // vehicle gets no car audio component.
            if (EnableAudio)
            {
                _componentManager.Register(new CarAudioComponent(this, ParentContainer.Resolve<Game.Managers.AudioManager.AudioManager>()));
            }
        }
    }
}
