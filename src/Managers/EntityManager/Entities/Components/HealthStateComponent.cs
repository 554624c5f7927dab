/*
 * Swaps an entity's sprite among damage stages according to the ratio of replicated health to max
 * health. Sprite 0 shows at 90% or above, sprite 1 from 30% to below 90%, and the last sprite
 * below 30%. Max health persists between replications, so an update carrying only Health is scaled
 * by the last known max.
 */
using System;
using DG.Tweening;
using Game.Managers.EntityManager.Entities.Classes;
using UnityEngine;

namespace Game.Managers.EntityManager.Entities.Components
{
    public class HealthStateComponent : IDisposable, IComponent
    {
        private readonly IEntity _entity;
        private readonly SpriteRenderer _spriteRenderer;
        private readonly Sprite[] _sprites;
        /// <summary>
        /// Serves as the divisor until the first MaxHealth arrives.
        /// </summary>
        private float _maxHealth = .1f;

        public HealthStateComponent(IEntity entity, SpriteRenderer spriteRenderer, Sprite[] sprites)
        {
            _entity = entity;
            _spriteRenderer = spriteRenderer;
            _sprites = sprites;

            _entity.GetReplicationHandler().HealthReplicationHandler += OnHealthReplicated;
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
            _entity.GetReplicationHandler().HealthReplicationHandler -= OnHealthReplicated;
        }

        private void OnHealthReplicated(HealthComponentRepl obj)
        {
            if (obj.MaxHealth != null)
            {
                _maxHealth = obj.MaxHealth.Value;
            }

            // An empty sprite array leaves the renderer unchanged.
            if (obj.Health != null && _sprites.Length > 0)
            {
                // With three sprites and a max of 100: health 20 gives 0.2 and the last sprite, 50
                // gives 0.5 and sprite 1, and 95 keeps the default index 0.
                var r = obj.Health.Value / _maxHealth;
                int i = 0;
                if (r < 0.3)
                {
                    i = _sprites.Length - 1;
                }
                else if (r < 0.9)
                {
                    // With one sprite every state shows it. With exactly two, the damaged and
                    // critical states share sprite 1.
                    i = Math.Min(1, _sprites.Length - 1);
                }

                _spriteRenderer.sprite = _sprites[i];
            }
        }
    }
}
