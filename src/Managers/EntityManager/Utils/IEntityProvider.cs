/*
 * Loads an entity for a given entity type asynchronously and takes an entity back through Dispose.
 */
using Game.Managers.EntityManager.Entities;
using ServerDefinitions;
using Object = UnityEngine.Object;

namespace Game.Managers.EntityManager.Utils
{
    public interface IEntityProvider
    {
        AssetLoadAsyncOperation<IEntity> LoadEntityAsync(EntityType entityType);
        
        void Dispose(IEntity entity);
    }
}
