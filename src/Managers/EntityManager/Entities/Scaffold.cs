/*
 * Registers a ScaffoldComponent when the building installs, handing it the build timer UI pool,
 * the inherited StateSpriteRenderer, the sprite loader and the child manager, all resolved from
 * ParentContainer.
 */
using Game.Managers.EntityManager.Entities.Classes;
using Game.Managers.SpriteAtlasManager;

namespace Game.Managers.EntityManager.Entities
{
    public class Scaffold : SimpleUserBuilding
    {
        protected override void Install()
        {
            base.Install();
            var buildTimerPool = ParentContainer.Resolve<UI.BuildTimer.UIBuildTimer.Pool>();
            var spriteLoader = ParentContainer.Resolve<SpriteLoader>();

            _componentManager.Register(new ScaffoldComponent(this, buildTimerPool, StateSpriteRenderer, spriteLoader, ParentContainer.Resolve<Game.Managers.ChildManager.ChildManager>()));
        }
    }
}
