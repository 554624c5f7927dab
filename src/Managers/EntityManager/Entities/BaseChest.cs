/*
 * Building entity that also exposes chest logic: Install adds a ChestComponent wired to the signal
 * bus, and GetController hands out that same component.
 */
using Game.Managers.EntityManager.Entities.Classes;
using Game.Managers.EntityManager.Entities.Components;
using Game.Managers.PingManager;
using Game.UI.Windows.ChestWindow;
using Zenject;

namespace Game.Managers.EntityManager.Entities
{
    public class BaseChest : SimpleUserBuilding, IChestControllerProvider
    {
        public IChestController GetController()
        {
            // Only meaningful after OnCreated has run Install, where the component is registered.
            return _componentManager.Resolve<ChestComponent>();
        }

        protected override void Install()
        {
            base.Install();

            _componentManager.Register(new ChestComponent(this, ParentContainer.Resolve<SignalBus>()));
        }
    }
}
