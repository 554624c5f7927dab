/*
 * Plays the Custom1 door sound each time the replicated open state changes, but not for the first
 * state received after spawning or reinitialization. _justSpawned marks that first update, which
 * only records the state, and OnReinitialized sets it again. Initialize attaches the two handlers
 * that Dispose removes.
 */
using System;
using Game.Managers.AudioManager;
using Game.Managers.EntityManager.Entities.Classes;
using UnityEngine;
using Zenject;
using AudioManager = Game.Managers.AudioManager.AudioManager;

namespace Game.Managers.EntityManager.Entities.Components
{
    public class DoorAudioComponent : IInitializable, IDisposable, IComponent
    {
        private readonly AudioManager.AudioManager _audioManager;
        private readonly BaseEntity _entity;
        private readonly CharacterEquipmentComponent _equipmentController;
        private bool _previousValue;
        private bool _justSpawned = true;

        public DoorAudioComponent(IEntity entity, AudioManager.AudioManager audioManager)
        {
            _entity = entity as BaseEntity;
            _audioManager = audioManager;
        }

        public void Tick()
        {
        }

        public void LateTick()
        {
        }

        public bool IsTickable()
        {
            return false;
        }

        public bool IsLateTickable()
        {
            return false;
        }


        public void Dispose()
        {
            _entity.GetReplicationHandler().DoorReplicationHandler -= OnDoorReplicated;
            _entity.ReinitializeHandler -= OnReinitialized;
        }

        public void Initialize()
        {
            _entity.GetReplicationHandler().DoorReplicationHandler += OnDoorReplicated;
            _entity.ReinitializeHandler += OnReinitialized;
        }

        private void OnDoorReplicated(DoorComponentRepl obj)
        {
            // The first update after a (re)spawn records the state silently, so a door that
            // arrives already open plays no sound.
            if (_justSpawned)
            {
                // If that first update lacks IsOpened, the flag still clears and _previousValue
                // keeps its old value, false at construction.
                if (obj.IsOpened != null)
                    _previousValue = obj.IsOpened.Value;
                _justSpawned = false;
                return;
            }
            if (obj.IsOpened != null)
            {
                // Repeated updates with the same value play nothing; only a flip between open and
                // closed does.
                if (_previousValue != obj.IsOpened.Value)
                {
                    _previousValue = obj.IsOpened.Value;
                    _audioManager.PlayNotImportant(_entity.AudioSettings.Custom1, AudioManager.AudioManager.EPlayMode.Single,
                        -1, _entity.transform.position);
                }
            }
        }

        private void OnReinitialized()
        {
            _justSpawned = true;
        }
    }
}
