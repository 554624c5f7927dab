/*
 * Tints a character's material by friend status: white for friends and light red for everyone
 * else. The tint is recomputed when the friend status changes and on reinitialize, so a reused
 * entity picks up its current status. Subscriptions are made in the constructor and removed in
 * Dispose.
 */
using Game.Managers.EntityManager.Entities.Classes;
using UnityEngine;

namespace Game.Managers.EntityManager.Entities.Components
{
    public class CharacterTinterComponent : System.IDisposable, IComponent
    {
        private readonly IEntity _entity;
        private readonly IMaterialAnimator _materialAnimator;

        public CharacterTinterComponent(IEntity entity, IMaterialAnimator materialAnimator)
        {
            _entity = entity;
            _materialAnimator = materialAnimator;

            _entity.FriendStatusChangedSignal += OnFriendStatusChanged;

            _entity.ReinitializeHandler += OnFriendStatusChanged;
        }

        public bool IsTickable()
        {
            return false;
        }

        public bool IsLateTickable()
        {
            return false;
        }

        public void Initialize()
        {
        }

        public void Tick()
        {
        }

        public void LateTick()
        {
        }

        public void Dispose()
        {
            _entity.FriendStatusChangedSignal -= OnFriendStatusChanged;
            _entity.ReinitializeHandler -= OnFriendStatusChanged;
        }

        private void OnFriendStatusChanged()
        {
            // The non-friend colour keeps full red and halves green and blue, giving (1, 0.5,
            // 0.5).
            _materialAnimator.SetBaseColor(_entity.GetIsFriend() ? Color.white : new Color(1f, 0.5f, 0.5f));
        }
    }
}
