/*
 * A Zenject memory pool of hats that takes the owning IEntity as its spawn argument. It forwards
 * the pool's create, spawn and despawn hooks to the hat, after the pool's own handling of each, so
 * the hat's lifecycle methods run.
 */
using Zenject;

namespace Game.Managers.EntityManager.Entities.Hats
{
    public class HatMemoryPool : MonoMemoryPool<IEntity, BaseHat>
    {
        private readonly DiContainer _parentContainer;

        public HatMemoryPool(DiContainer parentContainer)
        {
            _parentContainer = parentContainer;
        }

        protected override void Reinitialize(IEntity p1, BaseHat item)
        {
            base.Reinitialize(p1, item);
            item.Reinitialize(p1);
        }

        protected override void OnDespawned(BaseHat item)
        {
            base.OnDespawned(item);
            item.OnDespawned();
        }

        protected override void OnCreated(BaseHat item)
        {
            base.OnCreated(item);
            // Runs once per instantiated hat and hands it the container it pulls shared services
            // from.
            item.OnCreated(_parentContainer);
        }
    }
}
