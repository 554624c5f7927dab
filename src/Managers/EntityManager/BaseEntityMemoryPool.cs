/*
 * Zenject pool for BaseEntity objects that forwards lifecycle events: each newly created entity
 * receives the container passed in at construction, and each despawned entity runs its own cleanup
 * after the base pool's handling.
 */
using Game.Managers.EntityManager.Entities;
using Zenject;

namespace Game.Managers.EntityManager {
    public class BaseEntityMemoryPool : MonoMemoryPool<BaseEntity> {
        private readonly DiContainer _parentContainer;

        public BaseEntityMemoryPool(DiContainer parentContainer) {
            _parentContainer = parentContainer;
        }

        protected override void OnDespawned(BaseEntity item) {
            base.OnDespawned(item);
            item.OnDespawned();
        }

        /// <summary>
        /// Unlike the other overrides, this does not call the base implementation, so spawning adds
        /// no handling of its own.
        /// </summary>
        protected override void OnSpawned(BaseEntity item) { }

        protected override void OnCreated(BaseEntity item) {
            base.OnCreated(item);
            item.OnCreated(_parentContainer);
        }
    }
}
