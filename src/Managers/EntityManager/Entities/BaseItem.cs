/*
 * Dropped-item entity: it replicates its moving transform with no rotation offset and adds a
 * DropComponent that uses the sprite loader and the auth manager.
 */
using Game.Managers.AuthManager;
using Game.Managers.EntityManager.Entities.Components;
using Game.Managers.EntityManager.Entities.Classes;
using Game.Managers.PingManager;
using Game.Managers.SpriteAtlasManager;
using UnityEngine;
using Zenject;

namespace Game.Managers.EntityManager.Entities
{
    public class BaseItem : BaseEntity
    {
        protected override void Install()
        {
            base.Install();

            PingManager.PingManager pingManager = ParentContainer.Resolve<PingManager.PingManager>();
            SpriteLoader spriteLoader = ParentContainer.Resolve<SpriteLoader>();

            _componentManager.Register(new DynamicTransformReplicationComponent(this, Quaternion.identity, pingManager, 25f, true));

            // Needs a SpriteRenderer on this object and another on its first child; a prefab with
            // no children fails at GetChild(0).
            _componentManager.Register(new DropComponent(this, gameObject.GetComponent<SpriteRenderer>(), spriteLoader,
                transform.GetChild(0).GetComponent<SpriteRenderer>(),ParentContainer.Resolve<AuthManager.AuthManager>()));
        }
    }
}
