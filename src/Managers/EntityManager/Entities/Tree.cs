/*
 * After the standard building components, adds a TreeDamageEffectComponent and a
 * DamageEffectComponent. The second is given the FX player and the DamageEffect prefab.
 */
using UnityEngine;
using Game.Managers.EntityManager.Entities.Components;
using Game.Effects.FXPlayer;

namespace Game.Managers.EntityManager.Entities
{
    public class Tree : SimpleUserBuilding
    {
        public GameObject DamageEffect;

        protected override void Install()
        {
            base.Install();
            // Resolved from the parent container because building entities take shared services
            // from there, as the base Install does for the death effect.
            var fxPlayer = ParentContainer.Resolve<FXPlayer>();

            var damageEffectComponent = new TreeDamageEffectComponent(this);
            _componentManager.Register(damageEffectComponent);

            var fxComponent = new DamageEffectComponent(this, fxPlayer, DamageEffect);
            _componentManager.Register(fxComponent);
        }
    }
}
