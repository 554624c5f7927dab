/*
 * Shows a pooled team label above an entity, plus a crown for admins. Reinitialize spawns both
 * from their pools, while despawn or Hide returns them, and team replication supplies the name and
 * admin flag. Visibility combines the external visibility switch with whether the UI is spawned,
 * and the crown also needs the admin flag. UpdateState reapplies these after every change. Dispose
 * returns any UI still held and removes all six subscriptions.
 */
using System;
using Game.Managers.EntityManager.Entities.Classes;
using Game.UI.TeamCrown;
using Game.UI.TeamLabel;
using UnityEngine;

namespace Game.Managers.EntityManager.Entities.Components
{
  public class TeamComponent : IDisposable, IGUIComponent
  {
    private readonly IEntity _entity;
    private readonly UITeamLabel.Pool _teamLabelPool;
    private readonly UITeamCrown.Pool _uiTeamCrownPool;

    private bool _enabled;
    private bool _isAdmin;
    private UITeamCrown _uiTeamCrown;
    private UITeamLabel _uiTeamLabel;
    /// <summary>
    /// Set by both the GUI-visibility and the nickname-visibility events, so whichever fired last
    /// decides.
    /// </summary>
    private bool _visibility = true;

    public TeamComponent(UITeamLabel.Pool teamLabelPool, IEntity entity, UITeamCrown.Pool uiTeamCrownPool)
    {
      _teamLabelPool = teamLabelPool;
      _entity = entity;
      _uiTeamCrownPool = uiTeamCrownPool;
      _entity.GetReplicationHandler().TeamReplicationHandler += OnTeamReplicated;
      _entity.ReinitializeHandler += OnSpawned;
      _entity.DespawnedHandler += OnDespawned;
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
      if (_uiTeamLabel != null)
      {
        // Instances go back to their pools instead of being destroyed, and nulling the fields
        // prevents a second despawn.
        _teamLabelPool.Despawn(_uiTeamLabel);
        _uiTeamLabel = null;
      }

      if (_uiTeamCrown != null)
      {
        _uiTeamCrownPool.Despawn(_uiTeamCrown);
        _uiTeamCrown = null;
      }

      _entity.GetReplicationHandler().TeamReplicationHandler -= OnTeamReplicated;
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
      // The null-conditional calls make this a no-op while no UI is spawned.
      _uiTeamCrown?.SetAlpha(alpha);
      _uiTeamLabel?.SetAlpha(alpha);
    }

    public void Hide()
    {
      OnDespawned();
    }

    private void UpdateState()
    {
      if (_uiTeamLabel != null)
      {
        _uiTeamLabel.gameObject.SetActive(_visibility && _enabled);
      }

      if (_uiTeamCrown != null)
      {
        // The crown needs admin status on top of the label's conditions.
        _uiTeamCrown.gameObject.SetActive(_visibility && _enabled && _isAdmin);
      }
    }

    private void OnDespawned()
    {
      // Clearing the flags stops a later UpdateState from showing UI that is no longer held.
      _isAdmin = false;

      if (_uiTeamLabel != null)
      {
        _teamLabelPool.Despawn(_uiTeamLabel);
        _uiTeamLabel = null;
      }

      if (_uiTeamCrown != null)
      {
        _uiTeamCrownPool.Despawn(_uiTeamCrown);
        _uiTeamCrown = null;
      }

      _enabled = false;

      UpdateState();
    }

    private void OnTeamReplicated(TeamComponentRepl obj)
    {
      if (_uiTeamLabel != null)
      {
        // A missing admin field counts as false, and a missing name counts as an empty string.
        _uiTeamLabel.SetAdmin(obj.IsAdmin?.Value ?? false);
        _uiTeamLabel.SetLabel(obj.TeamName?.Value ?? "");
      }

      // Stored even when no label exists, but the next spawn clears it again.
      _isAdmin = obj.IsAdmin?.Value ?? false;
      UpdateState();
    }

    private void OnSpawned()
    {
      _isAdmin = false;

      _uiTeamLabel = _teamLabelPool.Spawn(_entity);
      _uiTeamCrown = _uiTeamCrownPool.Spawn(_entity);
      _enabled = true;

      UpdateState();

      // The label starts blank until the first team replication supplies a name.
      _uiTeamLabel.SetLabel("");
    }
  }
}
