/*
 * Builds a building entity's components from inspector settings. Static transform replication with
 * a rotation offset is always registered. A death effect, camera shake on death, a jump on damage
 * and health-based state sprites are each added only when configured. Subclasses call base.Install
 * first and then register their own components.
 */
using Game.Effects.FXPlayer;
using Game.Managers.CameraFollowManager;
using Game.Managers.EntityManager.Entities.Classes;
using Game.Managers.EntityManager.Entities.Components;
using UnityEngine;
using Zenject;

namespace Game.Managers.EntityManager.Entities
{
    public class SimpleUserBuilding : BaseEntity
    {
        public GameObject DeathEffect;
        public float DeathEffectTimeout = 3f;
        public bool JumpOnDamage = true;
        public float RotationOffset = 0;
        public bool ShakeOnDeath;
        public SpriteRenderer StateSpriteRenderer;
        public Sprite[] StateSprites;
        public bool StopParticleSystemsOnDeath;

        protected override void Install()
        {
            base.Install();

            // Registered first because the jump component below resolves it from the component
            // manager. The offset is in degrees about z; for example, 90 turns the replicated
            // orientation a quarter turn.
            var staticTransformReplicationComponent =
                new StaticTransformReplicationComponent(this, Quaternion.Euler(0f, 0f, RotationOffset));
            _componentManager.Register(staticTransformReplicationComponent);

            if (DeathEffect != null)
            {
                // An empty array by default, so the death effect component always gets a non-null
                // particle list.
                var particleSystems = new ParticleSystem[0];
                // GetComponentsInChildren includes this object and, by default, only active
                // children.
                if (StopParticleSystemsOnDeath) particleSystems = GetComponentsInChildren<ParticleSystem>();
                var deathEffectComponent = new DeathEffectComponent(this, ParentContainer.Resolve<FXPlayer>(),
                    DeathEffect,
                    DeathEffectTimeout, particleSystems);
                _componentManager.Register(deathEffectComponent);
            }

            if (ShakeOnDeath)
            {
                var component =
                    new ShakeDeathComponent(this, ParentContainer.Resolve<CameraFollowManager.CameraFollowManager>());
                _componentManager.Register(component);
            }

            if (JumpOnDamage)
            {
                var jumpDamageEffectComponent = new JumpDamageEffectComponent(this,
                    _componentManager.Resolve<StaticTransformReplicationComponent>());
                _componentManager.Register(jumpDamageEffectComponent);
            }

            // Skipped when no sprites are set, so a StateSpriteRenderer on its own has no effect.
            if (StateSprites != null && StateSprites.Length > 0)
            {
                var healthStateComponent = new HealthStateComponent(this,
                    StateSpriteRenderer != null ? StateSpriteRenderer : GetComponent<SpriteRenderer>(), StateSprites);
                _componentManager.Register(healthStateComponent);
            }
        }
    }
}
