/*
 * Shows the wearer's nickname only when the wearer is a friend and updates on friend status
 * changes. It also installs an AnimationHatComponent that switches its Spine animation between
 * walk and idle.
 */
using Spine.Unity;
using UnityEngine;
using Zenject;

namespace Game.Managers.EntityManager.Entities.Hats
{
    public class CowHat : BaseHat
    {
        public SkeletonAnimation Animation;

        private void UpdateVisuals()
        {
            _entity?.SetNicknameVisibility(_entity.GetIsFriend());
        }

        public override void Reinitialize(IEntity parentEntity)
        {
            base.Reinitialize(parentEntity);
            UpdateVisuals();
            _entity.FriendStatusChangedSignal += UpdateVisuals;
        }

        protected override void Install()
        {
            base.Install();
            // Bound as an instance so that AnimationHatComponent's constructor receives the
            // SkeletonAnimation assigned in the inspector.
            Container.BindInstance(Animation);
            Container.BindInterfacesAndSelfTo<AnimationHatComponent>().AsSingle().NonLazy();
        }

        public override void OnDespawned()
        {
            _entity.SetNicknameVisibility(true);
            // Unsubscribes and restores the nickname before base.OnDespawned sets _entity to null.
            _entity.FriendStatusChangedSignal -= UpdateVisuals;
            base.OnDespawned();
        }
    }
}
