/*
 * Adds a TrapComponent after the standard SimpleUserBuilding components.
 */
using Game.Managers.EntityManager.Entities.Components;

namespace Game.Managers.EntityManager.Entities
{
    public class Trap : SimpleUserBuilding
    {
        protected override void Install()
        {
            base.Install();

            _componentManager.Register(new TrapComponent(this));
        }
    }
}
