/*
 * Supplies entities from EntityFactory behind the async-load interface: a load creates the entity
 * at once and returns an operation already marked done, while Dispose and Cancel hand the entity
 * back to the factory's Destroy.
 */
using Game.Managers.EntityManager.Entities;
using Game.Managers.EntityManager.Utils;
using ServerDefinitions;

namespace Game.Managers.EntityManager
{
    public class PrefabFactoryEntityProvider : IEntityProvider
    {
        private readonly EntityFactory _factory;

        public PrefabFactoryEntityProvider(EntityFactory factory)
        {
            _factory = factory;
        }

        public AssetLoadAsyncOperation<IEntity> LoadEntityAsync(EntityType entityType)
        {
            return new FactoryLoadEntityOperation(_factory, entityType);
        }

        public void Dispose(IEntity entity)
        {
            _factory.Destroy(entity);
        }
    }
    public class FactoryLoadEntityOperation : AssetLoadAsyncOperation<IEntity>
    {
        private readonly EntityFactory _factory;

        public FactoryLoadEntityOperation(EntityFactory factory, EntityType entityType)
        {
            _factory = factory;

            // Creation happens in the constructor, so IsDone is already true when the caller first
            // checks it.
            Asset = factory.Create(entityType);
            IsDone = true;
        }

        public override void Cancel()
        {
            // Only a finished operation holds an asset; resetting IsDone makes a second Cancel do
            // nothing.
            if (IsDone)
            {
                _factory.Destroy(Asset);
                IsDone = false;
                Asset = null;
            }
        }
    }
}
