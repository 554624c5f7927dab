/*
 * Base load result: an asset, a completion flag, and an overridable Cancel.
 */
namespace Game.Managers.EntityManager.Utils
{
    public class AssetLoadAsyncOperation<T>
    {
        public T Asset = default(T);

        public bool IsDone;

        public virtual void Cancel()
        {

        }
    }
}
