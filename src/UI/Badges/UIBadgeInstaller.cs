/*
 * Registers the badge container factory and the badge memory pool. Each one instantiates its
 * prefab, injected by id, under the WorldSpace/UIBadges child of the game canvas. The parent is
 * looked up when each object is created, so the canvas must be resolvable at that point.
 */
using UnityEngine;
using Zenject;

namespace Game.UI.Badges
{
    public class UIBadgeInstaller : Installer<UIBadgeInstaller>
    {
        [Inject(Id = "BadgeContainerPrefab")]
        public GameObject UIBadgeContainerPrefab;

        [Inject(Id = "BadgePrefab")]
        public GameObject UIBadgePrefab;

        public override void InstallBindings()
        {
            Container.BindFactory<Managers.EntityManager.Entities.IEntity, UIBadgeContainer, UIBadgeContainer.Factory>()
                .FromComponentInNewPrefab(UIBadgeContainerPrefab)
                .UnderTransform(x =>
                    x.Container.Resolve<Game.UI.GameCanvas.UIGameCanvas>().transform.Find("WorldSpace/UIBadges"));
            
            Container.BindMemoryPool<UIBadge, UIBadge.Pool>()
                .FromComponentInNewPrefab(UIBadgePrefab)
                .UnderTransform(x =>
                    x.Container.Resolve<Game.UI.GameCanvas.UIGameCanvas>().transform.Find("WorldSpace/UIBadges"));
        }
    }
}
