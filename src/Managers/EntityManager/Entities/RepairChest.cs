/*
 * Extends the base chest with repair behaviour: Install resolves the health UI pool, sprite loader
 * and item manager and registers a RepairChestComponent that also receives the Icon renderer.
 */
using Game.Managers.EntityManager.Entities.Classes;
using Game.Managers.ItemManager;
using Game.Managers.SpriteAtlasManager;
using UnityEngine;

namespace Game.Managers.EntityManager.Entities
{
    public class RepairChest : BaseChest, UI.Health.IHealthPositionProvider
    {
        public float HealthOffset = 1.1f;
        public SpriteRenderer Icon;
        
        /// <summary>
        /// With the default 1.1 a chest at (0, 0, 0) gets its health bar at (0, -1.1, 0).
        /// </summary>
        public Vector3 GetHealthPosition() => transform.position + HealthOffset * Vector3.down;

        protected override void Install()
        {
            base.Install();

            var healthUIPool = ParentContainer.Resolve<UI.Health.UIHealth.Pool>();
            var spriteLoader = ParentContainer.Resolve<SpriteLoader>();
            var itemManager = ParentContainer.Resolve<ItemManager.ItemManager>();
            
            _componentManager.Register(new RepairChestComponent(this, healthUIPool, itemManager, Icon, spriteLoader));
        }
    }
}
