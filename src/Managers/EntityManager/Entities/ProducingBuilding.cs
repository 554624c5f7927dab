/*
 * Adds production to a building by registering a ProduceComponent with the produce UI pool, and
 * places its health bar HealthOffset below the pivot, 1 unit by default.
 */
using Game.Managers.EntityManager.Entities.Components;
using UnityEngine;

namespace Game.Managers.EntityManager.Entities
{
    public class ProducingBuilding : SimpleUserBuilding, UI.Health.IHealthPositionProvider
    {
        public float HealthOffset = 1f;
        public Vector3 GetHealthPosition() => transform.position + Vector3.down * HealthOffset;

        protected override void Install()
        {
            base.Install();

            _componentManager.Register(new ProduceComponent(ParentContainer.Resolve<UI.Produce.UIProduce.Pool>(), this));
        }
    }
}
