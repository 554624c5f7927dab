/*
 * Plays an entity's sounds from its audio settings: a one-shot and a looping lifetime sound on
 * initialize, a one-shot on damage, and a one-shot on death or pending removal. The handle to the
 * looping sound is kept so that Tick can move the sound with the entity each frame and despawn can
 * stop it. Lifecycle events are hooked in the constructor, replication events in Initialize, and
 * Dispose removes both sets.
 */
using Game.Managers.AudioManager;
using Game.Managers.EntityManager.Entities.Classes;
using System;
using UnityEngine;
using Zenject;

namespace Game.Managers.EntityManager.Entities.Components
{
    public class BaseEntityAudioComponent : IInitializable, IDisposable, ITickable, IComponent
    {
        private readonly AudioManager.AudioManager _audioManager;
        private readonly BaseEntity _entity;
        private PlayableAudio _lifetimeAudio;

        public BaseEntityAudioComponent(IEntity entity, AudioManager.AudioManager audioManager)
        {
            // The entity is cast with as, so an entity that is not a BaseEntity gives null and the
            // subscriptions below throw a NullReferenceException.
            _entity = entity as BaseEntity;
            _audioManager = audioManager;

            _entity.InitializedHandler += OnSpawned;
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

        public void LateTick()
        {
        }

        public void Dispose()
        {
            _entity.GetReplicationHandler().DamageReceiveHandler -= OnDamageReceive;
            _entity.GetReplicationHandler().DeathHandler -= OnDeath;
            _entity.GetReplicationHandler().WillBeRemovedHandler -= OnDeath;

            _entity.InitializedHandler -= OnSpawned;
            _entity.DespawnedHandler -= OnDespawned;
        }

        public void Initialize()
        {
            _entity.GetReplicationHandler().DamageReceiveHandler += OnDamageReceive;
            // Death and pending removal both call OnDeath, so each of those events that fires
            // plays the death sound.
            _entity.GetReplicationHandler().DeathHandler += OnDeath;
            _entity.GetReplicationHandler().WillBeRemovedHandler += OnDeath;
        }

        public void Tick()
        {
            if (_lifetimeAudio != null)
            {
                Vector3 position = _entity.transform.position;
                // The z coordinate is set to zero so the sound source sits on the 2D plane
                // whatever the entity's depth.
                position.z = 0f;
                _lifetimeAudio.transform.position = position;
            }
        }

        private void OnDespawned()
        {
            if (_lifetimeAudio != null)
            {
                _lifetimeAudio.StopPlaying();
                _lifetimeAudio = null;
            }
        }

        private void OnSpawned()
        {
            if (_entity.AudioSettings.SpawnedAudio != null)
            {
                _audioManager.PlayNotImportant(_entity.AudioSettings.SpawnedAudio, AudioManager.AudioManager.EPlayMode.Single, -1f,
                    _entity.transform.position, 1f);
            }

            if (_entity.AudioSettings.LifetimeAudio != null)
            {
                _lifetimeAudio = _audioManager.PlayNotImportant(_entity.AudioSettings.LifetimeAudio, AudioManager.AudioManager.EPlayMode.Loop, -1f,
                    _entity.transform.position, 1f);
            }
        }

        private void OnDeath()
        {
            if (_entity.AudioSettings.DeathAudio != null)
            {
                // For each damage or death one-shot, the last argument is drawn from 0.9 to 1.1.
                // The spawn and lifetime sounds pass a fixed 1.
                _audioManager.PlayNotImportant(_entity.AudioSettings.DeathAudio, AudioManager.AudioManager.EPlayMode.Single, -1f, _entity.transform.position,
                    UnityEngine.Random.Range(0.9f, 1.1f));
            }
        }

        private void OnDamageReceive(ulong obj)
        {
            if (_entity.AudioSettings.DamageAudio != null)
            {
                _audioManager.PlayNotImportant(_entity.AudioSettings.DamageAudio, AudioManager.AudioManager.EPlayMode.Single, -1f, _entity.transform.position,
                    UnityEngine.Random.Range(0.9f, 1.1f));
            }
        }
    }
}
