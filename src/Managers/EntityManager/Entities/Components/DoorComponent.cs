/*
 * Shows either the open or the closed visual of a door, following the replicated state. Both
 * visuals are hidden at construction and on reinitialization, so nothing shows until the first
 * replication arrives. Handlers are attached in the constructor and removed in Dispose.
 */
using System;
using Game.Managers.EntityManager.Entities.Classes;
using UnityEngine;

namespace Game.Managers.EntityManager.Entities.Components
{
    public class DoorComponent : IDisposable, IComponent
    {
        private readonly GameObject _closeState;
        private readonly IEntity _entity;
        private readonly GameObject _openState;

        public DoorComponent(IEntity entity, GameObject openState, GameObject closeState)
        {
            _entity = entity;
            _entity.GetReplicationHandler().DoorReplicationHandler += OnDoorReplicated;
            _entity.ReinitializeHandler += Reset;
            _openState = openState;
            _closeState = closeState;
            _openState.gameObject.SetActive(false);
            _closeState.gameObject.SetActive(false);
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
            _entity.GetReplicationHandler().DoorReplicationHandler -= OnDoorReplicated;
            _entity.ReinitializeHandler -= Reset;
        }

        private void OnDoorReplicated(DoorComponentRepl obj)
        {
            // After any update exactly one of the two objects is active.
            if (obj.IsOpened != null)
            {
                _openState.gameObject.SetActive(obj.IsOpened.Value);
                _closeState.gameObject.SetActive(!obj.IsOpened.Value);
            }
            else
            {
                // An update without IsOpened is shown as closed.
                _openState.gameObject.SetActive(false);
                _closeState.gameObject.SetActive(true);
            }
        }

        private void Reset()
        {
            _openState.gameObject.SetActive(false);
            _closeState.gameObject.SetActive(false);
        }
    }
}
