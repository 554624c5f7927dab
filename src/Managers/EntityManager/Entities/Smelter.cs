/*
 * A chest that reports where its health bar should sit. It registers a SmelterComponent built from
 * the health bar pool, the item manager, the icon renderer and the sprite loader, all taken from
 * the parent container.
 */
using Game.Managers.EntityManager.Entities.Classes;
using Game.Managers.ItemManager;
using Game.Managers.SpriteAtlasManager;
using Game.UI.Health;
using UnityEngine;

namespace Game.Managers.EntityManager.Entities
{
    public class Smelter : BaseChest, IHealthPositionProvider
    {
        public float HealthOffset = 1.1f;
        public SpriteRenderer Icon;

        public Vector3 GetHealthPosition()
        {
            // With the default offset of 1.1, the bar sits 1.1 world units below the smelter's
            // pivot.
            return transform.position + HealthOffset * Vector3.down;
        }

        protected override void Install()
        {
            base.Install();
            var pool = ParentContainer.Resolve<UIHealth.Pool>();
            var spriteLoader = ParentContainer.Resolve<SpriteLoader>();
            var itemManager = ParentContainer.Resolve<ItemManager.ItemManager>();
            _componentManager.Register(new SmelterComponent(this, pool, itemManager, Icon, spriteLoader));
        }
    }
}
