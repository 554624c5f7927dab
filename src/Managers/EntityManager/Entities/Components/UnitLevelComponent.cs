/*
 * Shows a localized level label for an entity. The label is created once from the factory in the
 * constructor and kept across respawns: reinitialize enables it, despawn or Hide disables it, and
 * Dispose destroys it. It is active only while both the visibility flag and the spawned flag are
 * true. Colour and alpha are kept in one stored Color, which SetColor and SetAlpha push to the
 * label.
 */
using System;
using Game.Managers.EntityManager.Entities.Classes;
using Game.Systems.LocalizationSystem;
using Game.UI.UnitLevel;
using UnityEngine;

namespace Game.Managers.EntityManager.Entities.Components
{
  public class UnitLevelComponent : IDisposable, IGUIComponent
  {
    private readonly IEntity _entity;
    private readonly LocalizationSystem _localizationSystem;

    private bool _enabled;
    private UIUnitLevel _uiText;
    /// <summary>
    /// Starts as white at 60% opacity.
    /// </summary>
    private Color _currentColor = new Color(1, 1, 1, 0.6f);
    private bool _visibility = true;

    public UnitLevelComponent(UIUnitLevel.Factory unitLevelFactory, IEntity entity,
      LocalizationSystem localizationSystem)
    {
      _entity = entity;
      _localizationSystem = localizationSystem;
      _entity.GetReplicationHandler().ExperienceReplicationHandler += OnExpReplicated;
      _entity.ReinitializeHandler += Reset;
      _entity.DespawnedHandler += OnDespawned;
      _entity.FriendStatusChangedSignal += OnFriendStatusChanged;
      _entity.UpdateGUIVisibility += SetVisibility;
      _entity.UpdateGUIAlpha += SetAlpha;

      _uiText = unitLevelFactory.Create(_entity);
      _uiText.gameObject.SetActive(false);
      _uiText.SetColor(_currentColor);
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
      if (_uiText != null)
      {
        // This destroys the label GameObject together with its UIUnitLevel component.
        UnityEngine.Object.Destroy(_uiText.gameObject);
        _uiText = null;
      }

      _entity.GetReplicationHandler().ExperienceReplicationHandler -= OnExpReplicated;
      _entity.ReinitializeHandler -= Reset;
      _entity.DespawnedHandler -= OnDespawned;
      _entity.FriendStatusChangedSignal -= OnFriendStatusChanged;
      _entity.UpdateGUIVisibility -= SetVisibility;
      _entity.UpdateGUIAlpha -= SetAlpha;
    }

    public void SetVisibility(bool flag)
    {
      // Written by GUI-visibility events and by friend-status changes, so the last one decides.
      _visibility = flag;
      UpdateState();
    }

    public void SetAlpha(float alpha)
    {
      // Only alpha changes here, and the RGB from SetColor stays.
      _currentColor.a = alpha;
      if (_uiText != null)
      {
        _uiText.SetColor(_currentColor);
      }
    }

    private void OnFriendStatusChanged()
    {
      UpdateVisibility();
    }

    private void UpdateVisibility()
    {
      // Friend status replaces the visibility flag directly, so a non-friend hides the label.
      SetVisibility(_entity.GetIsFriend());
    }

    private void UpdateState()
    {
      if (_uiText != null)
      {
        _uiText.gameObject.SetActive(_visibility && _enabled);
      }
    }

    private void OnDespawned()
    {
      if (_uiText != null)
      {
        // The label is only hidden, not released, so the next reinitialize can show it again.
        _enabled = false;

        UpdateState();
      }
    }

    private void OnExpReplicated(ExperienceComponentRepl obj)
    {
      if (_uiText != null)
      {
        // A missing level shows as 1. The number is passed as the argument of the "unit.level"
        // localization entry.
        _uiText.SetName(_localizationSystem._("unit.level", (obj.Level?.Value ?? 1).ToString()));
      }
    }

    private void Reset()
    {
      if (_uiText != null)
      {
        _enabled = true;

        UpdateState();

        // Only the stored alpha changes, and the colour is not pushed to the label here.
        _currentColor.a = 1;
        _uiText.SetName("");
      }
    }

    public void Hide()
    {
      OnDespawned();
    }

    public void SetColor(Color color)
    {
      _currentColor = color;
      // Each channel is raised by 60/255 (about 0.235) and clamped, so (0.5, 0.2, 0.9) becomes
      // about (0.735, 0.435, 1.0). The given alpha is kept unchanged.
      const float lightenAmount = 60f / 255f;
      _currentColor.r = Mathf.Clamp01(_currentColor.r + lightenAmount);
      _currentColor.g = Mathf.Clamp01(_currentColor.g + lightenAmount);
      _currentColor.b = Mathf.Clamp01(_currentColor.b + lightenAmount);

      if (_uiText != null)
      {
        _uiText.SetColor(_currentColor);
      }
    }
  }
}
