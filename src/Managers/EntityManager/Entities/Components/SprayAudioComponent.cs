/*
 * Plays a looping spray sound at the entity's position between replicated spray start and stop
 * events. Spray start creates the loop from the entity's Custom2 audio setting if none is playing.
 * Spray stop, despawn and reinitialize all stop it. Tick moves the sound to follow the entity
 * every frame.
 */
using System;
using DG.Tweening;
using Game.Effects.FXPlayer;
using Game.Managers;
using Game.Managers.AudioManager;
using Game.Managers.EntityManager.Entities.Classes;
using UnityEngine;
using Zenject;

namespace Game.Managers.EntityManager.Entities.Components
{
    public class SprayAudioComponent : IDisposable, ITickable, IComponent
    {
        private readonly AudioManager.AudioManager _audioManager;
        private readonly BaseEntity _entity;
        private PlayableAudio _sprayAudio;

        public SprayAudioComponent(IEntity entity, AudioManager.AudioManager audioManager)
        {
            // The entity must be a BaseEntity, because the as cast gives null otherwise and the
            // subscriptions below would fail.
            _entity = entity as BaseEntity;
            _audioManager = audioManager;
            
            _entity.ReinitializeHandler += Reset;
            _entity.DespawnedHandler += OnDespawned;
            _entity.GetReplicationHandler().SprayStartHandler += OnSprayStarted;
            _entity.GetReplicationHandler().SprayStopHandler += OnSprayStopped;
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

        public void LateTick()
        {
        }

        public void Dispose()
        {
            _entity.ReinitializeHandler -= Reset;
            _entity.DespawnedHandler -= OnDespawned;
        }

        public void Tick()
        {
            if (_sprayAudio != null)
            {
                var position = _entity.transform.position;
                // The z coordinate is zeroed so the sound sits on the z = 0 plane whatever the
                // entity's depth.
                position.z = 0;
                _sprayAudio.transform.position = position;
            }
        }

        private void OnSprayStopped()
        {
            if (_sprayAudio != null)
            {
                // Clearing the reference lets the next start create a new loop and stops Tick from
                // moving this one.
                _sprayAudio.StopPlaying();
                _sprayAudio = null;
            }
        }

        private void OnSprayStarted()
        {
            // A start while a loop is already playing is ignored, and nothing plays when no
            // Custom2 clip is set.
            if (_sprayAudio == null && _entity.AudioSettings.Custom2 != null)
            {
                _sprayAudio = _audioManager.PlayNotImportant(_entity.AudioSettings.Custom2,
                    AudioManager.AudioManager.EPlayMode.Loop, -1,
                    _entity.transform.position, 1f);
            }
        }

        private void OnDespawned()
        {
            OnSprayStopped();
        }

        private void Reset()
        {
            OnSprayStopped();
        }
    }
}
