/*
 * Plays a bullet's death visuals when the entity's replication handler raises a death event. The
 * outer sprite is hidden, and the inner sprite on the first child is shown in full white, then
 * faded to transparent. The entity manager is also asked to remove the entity after three seconds.
 * Subscriptions are made in the constructor and removed in Dispose, and a reinitialize event
 * restores the visible outer sprite so a reused entity starts over.
 */
using DG.Tweening;
using Game.Managers.EntityManager.Entities.Classes;
using UnityEngine;

namespace Game.Managers.EntityManager.Entities.Components
{
    public class BulletDeathComponent : System.IDisposable, IComponent
    {
        private readonly SpriteRenderer _bulletInnerStateSpriteRenderer;
        private readonly SpriteRenderer _bulletStateSpriteRenderer;
        private readonly IEntity _entity;
        private EntityManager _entityManager;

        public BulletDeathComponent(IEntity entity)
        {
            _bulletStateSpriteRenderer = entity.GetTransform().GetComponent<SpriteRenderer>();
            // Assumes the entity's transform has a first child carrying a SpriteRenderer;
            // GetChild(0) throws if the transform has no children.
            _bulletInnerStateSpriteRenderer = entity.GetTransform().GetChild(0).GetComponent<SpriteRenderer>();

            _entity = entity;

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
            _bulletStateSpriteRenderer.enabled = true;
            _bulletInnerStateSpriteRenderer.enabled = false;
        }

        private void OnDeath()
        {
            // The entity manager is fetched on first death and cached; the cast assumes the entity
            // is a BaseEntity.
            if (_entityManager == null)
            {
                _entityManager = ((BaseEntity) _entity).GetEntityManager();
            }

            _entityManager.SetRemoveTimeout(_entity.GetId(), 3f);

            _bulletStateSpriteRenderer.enabled = false;
            _bulletInnerStateSpriteRenderer.enabled = true;
            _bulletInnerStateSpriteRenderer.color = Color.white;

            // The inner sprite stays opaque through the 2 s delay, then its alpha goes from 1 to 0
            // over 0.5 s, finishing at 2.5 s, before the 3 s removal timeout.
            DOTween
                .To(
                    () => _bulletInnerStateSpriteRenderer.color.a,
                    value =>
                    {
                        _bulletInnerStateSpriteRenderer.color = new Color(1, 1, 1, value);
                    },
                    0f,
                    0.5f)
                .SetDelay(2f);
        }
    }
}
