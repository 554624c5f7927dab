/*
 * Minimal entity whose only addition to the base setup is static transform replication with no
 * rotation offset.
 */
using Game.Managers.EntityManager.Entities.Components;
using Game.Managers.EntityManager.Entities.Classes;
using UnityEngine;

namespace Game.Managers.EntityManager.Entities
{
    public class BaseEntityWithTransform : BaseEntity
    {
        protected override void Install()
        {
            base.Install();
            
            _componentManager.Register(new StaticTransformReplicationComponent(this, Quaternion.identity));
        }
    }
}
