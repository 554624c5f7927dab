/*
 * Manages an entity's badge UI. The constructor creates a badge container from a factory and
 * leaves it inactive. The container is shown only while the entity is live and GUI visibility is
 * on; reinitialize sets the live state, and despawn or Hide clears it. Replicated badge lists
 * replace the container's contents, alpha changes are passed straight through, and Dispose
 * destroys the container object and removes every subscription the constructor made.
 */
using Game.Managers.EntityManager.Entities.Classes;
using Game.UI.Badges;
using ServerDefinitions;
using System;
using UnityEngine;
using Zenject;

namespace Game.Managers.EntityManager.Entities.Components
{
    public class BadgeComponent : IDisposable, IGUIComponent
    {
        private readonly IEntity _entity;
        /// <summary>
        /// _enabled follows the entity's lifetime and _visibility follows the GUI toggles;
        /// UpdateState combines them, so either one being false hides the badges.
        /// </summary>
        private bool _enabled;
        private UIBadgeContainer _uiBadgeContainer;

        private bool _visibility = true;

        public BadgeComponent(UIBadgeContainer.Factory uiBadgeContainerFactory, IEntity entity)
        {
            _entity = entity;

            _entity.GetReplicationHandler().BadgeReplicationHandler += OnBadgeReplicated;
            _entity.ReinitializeHandler += Reset;
            _entity.DespawnedHandler += OnDespawned;
            _entity.UpdateGUIVisibility += SetVisibility;
            // GUI and nickname visibility events write the same flag, so whichever fired last
            // decides.
            _entity.UpdateNicknameVisibility += SetVisibility;
            _entity.UpdateGUIAlpha += SetAlpha;

            _uiBadgeContainer = uiBadgeContainerFactory.Create(_entity);

            _uiBadgeContainer.gameObject.SetActive(false);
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
            if (_uiBadgeContainer != null)
            {
                // This destroys the UIBadgeContainer's GameObject along with the component.
                UnityEngine.Object.Destroy(_uiBadgeContainer.gameObject);
                _uiBadgeContainer = null;
            }

            _entity.GetReplicationHandler().BadgeReplicationHandler -= OnBadgeReplicated;
            _entity.ReinitializeHandler -= Reset;
            _entity.DespawnedHandler -= OnDespawned;
            _entity.UpdateGUIVisibility -= SetVisibility;
            _entity.UpdateNicknameVisibility -= SetVisibility;
            _entity.UpdateGUIAlpha -= SetAlpha;
        }

        public void SetVisibility(bool flag)
        {
            _visibility = flag;

            UpdateState();
        }

        public void SetAlpha(float alpha)
        {
            _uiBadgeContainer.SetAlpha(alpha);
        }

        private void UpdateState()
        {
            if (_uiBadgeContainer != null)
            {
                _uiBadgeContainer.gameObject.SetActive(_visibility && _enabled);
            }
        }

        private void OnDespawned()
        {
            if (_uiBadgeContainer != null)
            {
                _enabled = false;

                UpdateState();
            }
        }

        public void Hide()
        {
            OnDespawned();
        }

        private void OnBadgeReplicated(BadgeComponentRepl obj)
        {
            if (_uiBadgeContainer != null)
            {
                // Clearing first makes each replication a full replacement, so an empty Badges
                // list leaves no badges shown.
                _uiBadgeContainer.Clear();

                foreach (int value in obj.Badges)
                {
                    var badge = (Badge)value;
                    _uiBadgeContainer.AddBadge(badge);
                }
            }
        }

        private void Reset()
        {
            if (_uiBadgeContainer != null)
            {
                _enabled = true;

                UpdateState();

                // The container is shown first (if visibility allows) and then cleared, so a
                // reused entity starts with no leftover badges until the next replication arrives.
                _uiBadgeContainer.Clear();
            }
        }
    }
}
