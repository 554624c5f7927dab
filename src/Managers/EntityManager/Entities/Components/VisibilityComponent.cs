/*
 * Applies the server's visibility value to everything drawn for an entity: the GUI alpha, the hat,
 * the material animator and, when the entity has one, a child light source. Friends never drop
 * below 0.3 alpha, while for others anything under 0.3 is hidden completely. The last server value
 * is cached so a friend-status change can reapply the rule at once, without waiting for the next
 * update.
 */
using Game.Helpers;
using Game.Managers.EntityManager.Entities.Classes;
using UnityEngine;
using Zenject;

namespace Game.Managers.EntityManager.Entities.Components
{
    public class VisibilityComponent : System.IDisposable, IInitializable, IComponent
    {
        private readonly CharacterHatComponent _characterHatController;
        private readonly IEntity                    _entity;
        private readonly LightSource                _lightSource;
        private readonly IMaterialAnimator          _materialAnimator;

        /// <summary>
        /// The raw value from the last replication, before the friend or stranger rule is applied.
        /// </summary>
        private float _latestServerVisibility;
        private float _visibilityValue;

        public VisibilityComponent(IEntity entity,
                                   IMaterialAnimator materialAnimator,
                                   CharacterHatComponent characterHatController)
        {
            _entity           = entity;
            _materialAnimator = materialAnimator;
            _characterHatController = characterHatController;
            _entity.GetReplicationHandler().VisibilityReplicationHandler += OnVisibilityReplicated;
            _entity.FriendStatusChangedSignal                            += OnFriendStatusChanged;
            // Looked up once; null when the entity has no LightSource child, which SetVisibility
            // checks.
            _lightSource                                                 =  entity.GetTransform().
                                                                                   GetComponentInChildren<LightSource>();
        }

        public void Tick()
        {
        }

        public void LateTick()
        {
        }

        public bool IsTickable() { return false; }

        public bool IsLateTickable() { return false; }

        public void Dispose()
        {
            _entity.GetReplicationHandler().VisibilityReplicationHandler -= OnVisibilityReplicated;
            _entity.FriendStatusChangedSignal                            -= OnFriendStatusChanged;
        }

        public void Initialize()
        {
        }

        private void OnFriendStatusChanged()
        {
            if (_entity.GetIsFriend())
            {
                // Clamping keeps friends between 0.3 and 1: a server value of 0.1 becomes 0.3 and
                // 1.2 becomes 1.
                SetVisibility(Mathf.Clamp(_latestServerVisibility, 0.3f, 1f));
            }
            else
            {
                // For others, values below 0.3 disappear entirely, so 0.1 gives 0; values from 0.3
                // up pass through unchanged, with no upper clamp.
                SetVisibility(_latestServerVisibility < 0.3 ? 0 : _latestServerVisibility);
            }
        }

        private void OnVisibilityReplicated(VisibilityComponentRepl obj)
        {
            // A null Visibility means this update left the field out, so the cached value and
            // current alpha stay as they are.
            if (obj.Visibility != null)
            {
                _latestServerVisibility = obj.Visibility.Value;

                if (_entity.GetIsFriend())
                {
                    SetVisibility(Mathf.Clamp(obj.Visibility.Value, 0.3f, 1f));
                }
                else
                {
                    SetVisibility(obj.Visibility.Value < 0.3 ? 0 : obj.Visibility.Value);
                }
            }
        }

        private void SetVisibility(float visibilityValue)
        {
            _visibilityValue = visibilityValue;
            _entity.SetGUIAlpha(visibilityValue);
            _characterHatController.SetAlpha(visibilityValue);
            _materialAnimator.SetAlpha(visibilityValue);
            if (_lightSource != null)
            {
                _lightSource.SetAlpha(visibilityValue);
            }
        }
    }
}
