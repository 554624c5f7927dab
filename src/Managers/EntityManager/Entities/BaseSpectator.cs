/*
 * Spectator entity that only adds static transform replication with identity rotation to the base
 * setup.
 */
using Game.Managers.EntityManager.Entities.Components;

namespace Game.Managers.EntityManager.Entities
{
    public class BaseSpectator : BaseEntity
    {
        protected override void Install()
        {
            base.Install();
            
            _componentManager.Register(new StaticTransformReplicationComponent(this, UnityEngine.Quaternion.identity));
        }
    }
}
