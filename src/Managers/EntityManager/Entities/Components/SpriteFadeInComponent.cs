/*
 * Fades the entity's sprite in from fully transparent each time the entity is reinitialized. The
 * SpriteRenderer on the entity's transform is fetched once in the constructor, and DOTween
 * animates its alpha.
 */
using System;
using DG.Tweening;
using Game.Managers.EntityManager.Entities.Classes;
using UnityEngine;
using Zenject;

namespace Game.Managers.EntityManager.Entities.Components
{
    public class SpriteFadeInComponent : IDisposable, IComponent
    {
        private readonly IEntity _entity;
        private readonly SpriteRenderer _spriteRenderer;

        public SpriteFadeInComponent(IEntity entity)
        {
            _entity = entity;
            _entity.ReinitializeHandler += OnEntityReinitialized;
            _spriteRenderer = entity.GetTransform().GetComponent<SpriteRenderer>();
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
            _entity.ReinitializeHandler -= OnEntityReinitialized;
        }

        private void OnEntityReinitialized()
        {
            // The colour is reset to white with zero alpha, replacing any earlier tint. The tween
            // then raises alpha to 1 over 0.2 seconds and keeps RGB at white throughout.
            _spriteRenderer.color = new Color(1f, 1f, 1f, 0);
            DOTween.To(() => _spriteRenderer.color.a,
                value => _spriteRenderer.color = new Color(1f, 1f, 1f, value), 1f, 0.2f);
        }
    }
}
