/*
 * Shows a pooled floating name label over an entity and keeps it in step with the entity's
 * lifecycle and replicated name. A label is taken from the pool when the entity is reinitialized.
 * It is returned on despawn, on Hide or on Dispose. While no label is held, name, visibility and
 * colour calls only update stored state. The label is active only when both the external
 * visibility flag and the spawned flag are set.
 */
using System;
using Game.Managers.EntityManager.Entities.Classes;
using Game.UI.Consume;
using Game.UI.Name;
using UnityEngine;
using Zenject;

namespace Game.Managers.EntityManager.Entities.Components
{
    public class NameComponent : IDisposable, IGUIComponent
    {
        private readonly IEntity _entity;
        private readonly UIName.Pool _namePool;
        /// <summary>
        /// True while a label is held from the pool. It is combined with _visibility to decide
        /// whether the label is shown.
        /// </summary>
        private bool _enabled;

        private UIName _uiName;
        private float _alpha = 1.0f;
        private Color _currentColor = Color.white;
        private bool _visibility = true;

        public NameComponent(UIName.Pool namePool, IEntity entity)
        {
            _namePool = namePool;
            _entity = entity;

            _entity.GetReplicationHandler().NameReplicationHandler += OnNameReplicated;
            _entity.ReinitializeHandler += OnSpawned;
            _entity.DespawnedHandler += OnDespawned;
            // The general GUI visibility event and the nickname visibility event both write the
            // same flag, so whichever fires last decides.
            _entity.UpdateGUIVisibility += SetVisibility;
            _entity.UpdateNicknameVisibility += SetVisibility;
            _entity.UpdateGUIAlpha += SetAlpha;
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
            if (_uiName != null)
            {
                _namePool.Despawn(_uiName);
                _uiName = null;
            }

            _entity.GetReplicationHandler().NameReplicationHandler -= OnNameReplicated;
            _entity.ReinitializeHandler -= OnSpawned;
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
            _alpha = alpha;
            // Reapplies the last colour so that the new alpha reaches the label straight away.
            SetColor(_currentColor);
        }

        private void UpdateState()
        {
            // With no label held, only the stored flags change; they are applied when the next
            // label is spawned.
            if (_uiName != null)
                _uiName.gameObject.SetActive(_visibility && _enabled);
        }

        private void OnDespawned()
        {
            if (_uiName != null)
            {
                _namePool.Despawn(_uiName);
                _uiName = null;
            }

            _enabled = false;

            UpdateState();
        }

        private void OnNameReplicated(NameComponentRepl obj)
        {
            if (_uiName != null)
            {
                // A missing name value falls back to the text "Unknown". Names replicated while no
                // label is held are not stored.
                _uiName.SetName(obj.Name?.Value ?? "Unknown");
            }
        }

        private void OnSpawned()
        {
            // A new label comes from the pool on every reinitialize. Its name is set to empty
            // until the next name replication arrives.
            _uiName = _namePool.Spawn(_entity);
            _enabled = true;

            UpdateState();

            _alpha = 1f;
            _uiName.SetName("");
        }

        public void Hide()
        {
            OnDespawned();
        }

        public void SetColor(Color color)
        {
            _currentColor = color;
            Color shadowColor = _currentColor;
            // Each channel is lightened by 60/255 and clamped to 1. For example, a red of 0.9
            // becomes 1, while 0.2 becomes about 0.435. Alpha is replaced by the stored _alpha
            // instead of taken from the passed colour.
            const float shadowLightAmount = 60f / 255f;
            shadowColor.r = Mathf.Clamp01(_currentColor.r + shadowLightAmount);
            shadowColor.g = Mathf.Clamp01(_currentColor.g + shadowLightAmount);
            shadowColor.b = Mathf.Clamp01(_currentColor.b + shadowLightAmount);
            shadowColor.a = _alpha;
            if (_uiName != null)
                _uiName.SetColor(shadowColor);
        }
    }
}
