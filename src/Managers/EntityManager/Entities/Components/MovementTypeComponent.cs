/*
 * Maps the entity's replicated movement-type value onto the Spine animator's walk or run mode. The
 * subscription is made in the constructor and removed in Dispose, so the animator's mode only
 * changes while this component is alive. The tick and initialize hooks do nothing, and the
 * component reports itself as not tickable.
 */
using System;
using Game.Managers.EntityManager.Entities.Classes;
using Zenject;

namespace Game.Managers.EntityManager.Entities.Components
{
    public class MovementTypeComponent : IInitializable, IDisposable, IComponent
    {
        private readonly IEntity _entity;
        private readonly SpineCharacterAnimatorComponent _characterAnimatorComponent;

        public MovementTypeComponent(IEntity entity, SpineCharacterAnimatorComponent characterAnimatorComponent)
        {
            _entity = entity;
            _characterAnimatorComponent = characterAnimatorComponent;

            _entity.GetReplicationHandler().MoveTypeHandler += OnMoveTypeChanged;
        }

        private void OnMoveTypeChanged(uint obj)
        {
            // Only 0 selects Walk. Any nonzero value selects Run, so a value of 2 also gives Run.
            _characterAnimatorComponent.SetMoveType(obj == 0
                ? SpineCharacterAnimatorComponent.EMovementType.Walk
                : SpineCharacterAnimatorComponent.EMovementType.Run);
        }

        public void Tick()
        {
        }

        public void LateTick()
        {
        }

        public bool IsTickable()
        {
            return false;
        }

        public bool IsLateTickable()
        {
            return false;
        }

        public void Dispose()
        {
            _entity.GetReplicationHandler().MoveTypeHandler -= OnMoveTypeChanged;
        }

        public void Initialize()
        {
        }

        private void OnDespawned()
        {
        }
    }
}
