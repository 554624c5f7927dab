/*
 * Registers a LampComponent when the building installs, giving it the signal bus and the day time
 * manager resolved from ParentContainer.
 */
using Game.Managers.EntityManager.Entities.Classes;
using Game.Managers.EntityManager.Entities.Components;

namespace Game.Managers.EntityManager.Entities
{
    public class Lamp : SimpleUserBuilding
    {
        protected override void Install()
        {
            base.Install();
            
            var signalBus = ParentContainer.Resolve<Zenject.SignalBus>();
            var dayTimeManager = ParentContainer.Resolve<Game.Managers.DayTimeManager.DayTimeManager>();
            _componentManager.Register(new LampComponent(this, signalBus, dayTimeManager));
        }
    }
}
