/*
 * Registers a PortalComponent with the portal animation object and the inherited
 * StateSpriteRenderer when the building installs.
 */
using Game.Managers.EntityManager.Entities.Classes;
using UnityEngine;

namespace Game.Managers.EntityManager.Entities
{
    public class Portal : SimpleUserBuilding
    {
        public GameObject PortalAnimation;

        protected override void Install()
        {
            base.Install();

            _componentManager.Register(new PortalComponent(this, PortalAnimation, StateSpriteRenderer));
        }
    }
}
