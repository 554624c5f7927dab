/*
 * Draws a pooled rope between an entity and the entity it is grappling, as named by replicated
 * target ids. Replication sets or clears the target id, and UpdateState then takes a rope from the
 * pool or returns it to match. Tick looks up a target the entity manager did not yet know and
 * moves the rope ends to both entities' positions each frame. Despawn and reinitialization return
 * the rope to the pool.
 */
using System;
using Game.Managers.EntityManager.Entities.Classes;
using UnityEngine;

namespace Game.Managers.EntityManager.Entities.Components
{
    public class GrapplingComponent : IDisposable, IComponent
    {
        private readonly IEntity _entity;
        private readonly EntityManager _entityManager;
        private readonly Rope.Pool _ropePool;
        private Rope _rope;
        private IEntity _targetEntity;
        /// <summary>
        /// UInt64.MaxValue marks "no target".
        /// </summary>
        private ulong _targetId;

        public GrapplingComponent(IEntity entity, EntityManager entityManager, Rope.Pool ropePool)
        {
            _entity = entity;
            _entityManager = entityManager;
            _ropePool = ropePool;

            _entity.GetReplicationHandler().GrapplingReplicationHandler += OnGrapplingReplicated;
            _entity.ReinitializeHandler += Reset;
            _entity.DespawnedHandler += OnDespawned;
        }

        public bool IsTickable()
        {
            return true;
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
            // A target id whose entity is not yet found, for example one replicated before that
            // entity exists locally, is looked up again every tick until it resolves.
            if (_targetId < UInt64.MaxValue && _targetEntity == null)
            {
                _targetEntity = _entityManager.GetById(_targetId);

                if (_targetEntity != null)
                {
                    UpdateState();
                }
            }

            // ContainsId stops the rope from following a held reference to an entity the manager
            // no longer has.
            if (_rope != null && _entityManager.ContainsId(_targetId) && _targetEntity != null)
            {
                _rope.SetPoints(_entity.GetTransform().position, _targetEntity.GetTransform().position);
            }
        }

        public void LateTick()
        {
        }

        public void Dispose()
        {
            _entity.GetReplicationHandler().GrapplingReplicationHandler -= OnGrapplingReplicated;
            _entity.ReinitializeHandler -= Reset;
            _entity.DespawnedHandler -= OnDespawned;
        }

        private void OnDespawned()
        {
            if (_rope != null)
            {
                _ropePool.Despawn(_rope);
                _rope = null;
            }
        }

        private void OnGrapplingReplicated(GrapplingComponentRepl obj)
        {
            if (obj.Target != null)
            {
                _targetId = obj.Target.Value;
                // GetById may return null here, in which case Tick keeps retrying.
                _targetEntity = _entityManager.GetById(_targetId);
                UpdateState();
            }
            else
            {
                _targetId = UInt64.MaxValue;
                _targetEntity = null;
                UpdateState();
            }
        }

        private void UpdateState()
        {
            // Keeps the rule that a rope is held exactly while a target entity is resolved.
            if (_rope == null && _targetEntity != null)
            {
                _rope = _ropePool.Spawn();
                // Places the rope ends at once rather than a frame later; inside that call the
                // lookup branch is skipped because the target is already set.
                Tick();
            }
            else if (_rope != null && _targetEntity == null)
            {
                _ropePool.Despawn(_rope);
                _rope = null;
            }
        }

        private void Reset()
        {
            OnDespawned();
        }
    }
}
