/*
 * Builds a networked ball entity by adding components on top of the base entity's optional audio.
 * It adds transform replication that applies RotationOffset, an optional death effect, an optional
 * camera shake on death, and the ball's own Spine-driven component. Which optional parts exist is
 * decided from the inspector fields at the moment Install runs.
 */
using Game.Effects.FXPlayer;
using Game.Managers.EntityManager.Entities.Components;
using Game.Managers.EntityManager.Entities.Classes;
using Game.Managers.PingManager;
using Game.Managers.SpriteAtlasManager;
using UnityEngine;
using Zenject;

namespace Game.Managers.EntityManager.Entities
{
    public class Ball : BaseEntity
    {
        public GameObject DeathEffect;
        public float DeathEffectTimeout = 3f;
        public float RotationOffset = -90;
        public bool ShakeOnDeath;
        public bool StopParticleSystemsOnDeath;

        protected override void Install()
        {
            base.Install();

            _componentManager.Register(new DynamicTransformReplicationComponent(this, Quaternion.Euler(0, 0, RotationOffset),
                ParentContainer.Resolve<PingManager.PingManager>(), 25f));

            if (DeathEffect != null)
            {
                // Stays empty unless StopParticleSystemsOnDeath is set, so the death effect
                // component always receives an array, possibly with no entries.
                ParticleSystem[] particleSystems = new ParticleSystem[0];

                if (StopParticleSystemsOnDeath)
                {
                    particleSystems = GetComponentsInChildren<ParticleSystem>();
                }

                _componentManager.Register(new DeathEffectComponent(this,
                    ParentContainer.Resolve<FXPlayer>(),
                    DeathEffect, DeathEffectTimeout, particleSystems));
            }

            if (ShakeOnDeath)
            {
                _componentManager.Register(new ShakeDeathComponent(this, ParentContainer.Resolve<CameraFollowManager.CameraFollowManager>()));
            }

            // BallComponent gets a fixed -90 degree rotation, not RotationOffset.
            _componentManager.Register(new BallComponent(GetComponent<Spine.Unity.SkeletonAnimation>(), this, Quaternion.Euler(0, 0, -90)));
        }
    }
}
