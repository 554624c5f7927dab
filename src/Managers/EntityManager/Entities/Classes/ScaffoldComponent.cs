/*
 * Drives the client side of a building under construction. On spawn it takes a build timer from
 * the pool at zero progress and clears the replicated flag; on despawn it returns the timer.
 * Replication updates keep the last timeout and maximum when a field is missing, set up the
 * scaffold sprite, timer icon and child-manager registration the first time a type arrives after
 * spawn, and then move the timer toward 1 - timeout / maxTimeout.
 */
using System;
using Game.Managers.ChildManager;
using Game.Managers.SpriteAtlasManager;
using Game.UI.BuildTimer;
using ServerDefinitions;
using UnityEngine;

namespace Game.Managers.EntityManager.Entities.Classes
{
    public class ScaffoldComponent : System.IDisposable, IComponent
    {
        private readonly Game.Managers.ChildManager.ChildManager _childManager;
        private readonly IEntity                       _entity;

        private readonly UIBuildTimer.Pool _uiBuildTimerPool;
        private readonly SpriteRenderer    _renderer;
        private readonly SpriteLoader      _spriteLoader;
        private          UIBuildTimer      _uiBuildTimer;

        /// <summary>
        /// Type, maximum and remaining time are stored because each replication update may carry
        /// only some of them.
        /// </summary>
        private EntityType entityType;
        private float      maxTimeout;
        private float      timeout;
        private bool       _isReplicated;

        public ScaffoldComponent(IEntity              entity,
                                 UIBuildTimer.Pool    uiBuildTimerPool,
                                 SpriteRenderer       renderer,
                                 SpriteLoader         spriteLoader,
                                 Game.Managers.ChildManager.ChildManager childManager)
        {
            _entity = entity;

            _uiBuildTimerPool = uiBuildTimerPool;
            _renderer         = renderer;
            _spriteLoader     = spriteLoader;
            _childManager     = childManager;
            _entity.GetReplicationHandler().ScaffoldReplicationHandler += OnScaffoldReplicated;
            _entity.DespawnedHandler                                   += OnDespawned;
            _entity.ReinitializeHandler                                += OnSpawned;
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
            _entity.ReinitializeHandler                                -= OnSpawned;
            _entity.DespawnedHandler                                   -= OnDespawned;
            _entity.GetReplicationHandler().ScaffoldReplicationHandler -= OnScaffoldReplicated;
        }

        private void OnSpawned()
        {
            _uiBuildTimer = _uiBuildTimerPool.Spawn(_entity);
            _uiBuildTimer.SetProgress(0f);
            _isReplicated = false;
        }

        private void OnDespawned()
        {
            if (_uiBuildTimer != null)
            {
                _uiBuildTimerPool.Despawn(_uiBuildTimer);
                _uiBuildTimer = null;
            }
        }

        private void OnScaffoldReplicated(ScaffoldComponentRepl obj)
        {
            if (obj.Timeout != null)
            {
                timeout = obj.Timeout.Value;
            }

            if (obj.MaxTimeout != null)
            {
                maxTimeout = obj.MaxTimeout.Value;
            }

            // The flag limits the type setup and the RegisterScaffold call to once per spawn, even
            // when later updates repeat the type.
            if (obj.Ty != null && !_isReplicated)
            {
                entityType = (EntityType)obj.Ty.Value;
                SetupEntityType(entityType);
                _childManager.RegisterScaffold(_entity.GetId(), entityType);
                _isReplicated = true;
            }

            // The maxTimeout > 0 check avoids dividing by zero before a maximum has arrived; with
            // timeout 3 and maxTimeout 12 the timer heads to 0.75.
            if (maxTimeout > 0f && _uiBuildTimer != null)
            {
                _uiBuildTimer.SetLerpProgress(1f - timeout / maxTimeout);
            }
        }

        private void SetupEntityType(EntityType entityType)
        {
            // Scaffold sprites are named after the lower-case type plus "_scaffold" in the
            // "Buildings" atlas; if that sprite is missing the wood wall scaffold is used instead.
            var sprite = _spriteLoader.GetSpriteFromAtlas("Buildings", entityType.ToString().ToLower() + "_scaffold");
            if (sprite == null)
            {
                sprite = _spriteLoader.GetSpriteFromAtlas("Buildings", "woodwall_scaffold");
            }

            _renderer.sprite = sprite;
            // Needs the timer taken in OnSpawned; the icon is the plain building sprite, without
            // the suffix.
            _uiBuildTimer.SetImage(_spriteLoader.GetSpriteFromAtlas("Buildings", entityType.ToString().ToLower()));
        }
    }
}
