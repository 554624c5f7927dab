/*
 * Assembles a projectile entity from inspector fields. It always adds transform replication
 * rotated by RotationOffset. It then adds death-state, fade-in, fade-out, light-hiding,
 * death-effect and trail components only when their flag or asset is set. Install is called from
 * BaseEntity.OnCreated, so these fields must be set before that point to affect which components
 * get registered.
 */
using Game.Managers.EntityManager.Entities.Components;
using Game.Managers.EntityManager.Entities.Classes;
using Game.Managers.PingManager;
using Game.Managers.SpriteAtlasManager;
using UnityEngine;
using Zenject;

namespace Game.Managers.EntityManager.Entities
{
    public class BaseBullet : BaseEntity
    {
        public TrailRenderer[] Trails;
        public ParticleSystem[] ParticleTrails;
        public GameObject DeathEffect;
        public float DeathEffectTimeout = 3f;
        
        public bool FadeIn;
        public bool FadeOut;
        
        public bool HaveDeathState;
        public bool HideLightOnDeath;

        public float RotationOffset;
        
        protected override void Install()
        {
            base.Install();
      
            _componentManager.Register(new DynamicTransformReplicationComponent(this, Quaternion.Euler(0, 0, RotationOffset),
                ParentContainer.Resolve<PingManager.PingManager>(), 25f, true));

            if (HaveDeathState)
            {
                _componentManager.Register(new BulletDeathComponent(this));
            }

            if (FadeIn)
            {
                _componentManager.Register(new SpriteFadeInComponent(this));
            }

            if (FadeOut)
            {
                _componentManager.Register(new SpriteFadeOutComponent(this));
            }
            
            if (HideLightOnDeath)
            {
                _componentManager.Register(new HideLightOnDeathComponent(this));
            }

            if (DeathEffect != null)
            {
                // Unlike Ball, a bullet never hands particle systems to the death effect; it
                // passes an empty array.
                _componentManager.Register(new DeathEffectComponent(this,
                    ParentContainer.Resolve<Effects.FXPlayer.FXPlayer>(),
                    DeathEffect, DeathEffectTimeout, new ParticleSystem[0]));
            }

            // One pooled trail component covers both line trails and particle trails, and it is
            // registered when either array has at least one entry.
            if (Trails.Length > 0 || ParticleTrails.Length > 0)
            {
                _componentManager.Register(new TrailEffectPoolComponent(this, Trails, ParticleTrails));
            }
        }
    }
}
