/*
 * Hides the wearer's GUI unless the wearer is a friend. It re-checks on every friend status change
 * and makes the GUI visible again on despawn.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.EntityManager.Entities.Hats
{
    public class BushHat : BaseHat
    {
        private void UpdateVisuals()
        {
            _entity?.SetGUIVisibility(_entity.GetIsFriend());
        }

        public override void Reinitialize(IEntity parentEntity)
        {
            base.Reinitialize(parentEntity);
            UpdateVisuals();
            // Subscribed after base.Reinitialize has set _entity. OnDespawned removes it before
            // the base clears _entity.
            _entity.FriendStatusChangedSignal += UpdateVisuals;
        }

        public override void OnDespawned()
        {
            _entity.SetGUIVisibility(true);
            _entity.FriendStatusChangedSignal -= UpdateVisuals;
            base.OnDespawned();
        }
    }
}
