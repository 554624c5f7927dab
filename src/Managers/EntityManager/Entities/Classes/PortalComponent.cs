/*
 * Shows or hides a portal from its replicated enabled flag: when enabled the main renderer object
 * is active and the state sprite is hidden, and when disabled the reverse. The handlers are
 * attached in the constructor and detached in Dispose; the spawn and despawn handlers do nothing.
 */
using UnityEngine;

namespace Game.Managers.EntityManager.Entities.Classes
{
    public class PortalComponent : System.IDisposable, IComponent
    {
        private readonly IEntity       _entity;
        private readonly GameObject     _renderer;
        private readonly SpriteRenderer _stateSpriteRenderer;

        public PortalComponent(IEntity        entity,
                               GameObject      renderer,
                               SpriteRenderer stateSpriteRenderer)
        {
            _entity    = entity;
            _renderer  = renderer;
            _stateSpriteRenderer = stateSpriteRenderer;
            _entity.GetReplicationHandler().PortalReplicationHandler += OnPortalReplicated;
            _entity.DespawnedHandler                                 += OnDespawned;
            _entity.ReinitializeHandler                              += OnSpawned;
        }

        public bool IsTickable() { return false; }

        public bool IsLateTickable() { return false; }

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
            _entity.ReinitializeHandler                              -= OnSpawned;
            _entity.DespawnedHandler                                 -= OnDespawned;
            _entity.GetReplicationHandler().PortalReplicationHandler -= OnPortalReplicated;
        }

        private void OnSpawned() { }

        private void OnDespawned() { }

        private void OnPortalReplicated(PortalComponentRepl obj)
        {
            // A null IsEnabled means this update left the flag out, so the current display is
            // kept.
            if (obj.IsEnabled != null)
            {
                _renderer.SetActive(obj.IsEnabled.Value);
                _stateSpriteRenderer.enabled = !obj.IsEnabled.Value;
            }
        }
    }
}
