/*
 * Drives a looping engine sound for a vehicle entity from replicated gas input. Transport
 * replication sets a target gas level, and Tick eases the current level toward it each frame. Tick
 * maps that level onto the pitch and volume of a playable spawned from the entity's audio settings
 * on reinitialize. Despawn hands the playable back to the audio manager. Initialize must run
 * before events are expected, and Dispose removes the same three subscriptions.
 */
using System;
using Game.Managers.AudioManager;
using Game.Managers.EntityManager.Entities.Classes;
using UnityEngine;
using Zenject;

namespace Game.Managers.EntityManager.Entities.Components
{
    public class CarAudioComponent : IInitializable, IDisposable, ITickable, IComponent
    {
        private readonly AudioManager.AudioManager _audioManager;
        private readonly BaseEntity _entity;
        /// <summary>
        /// Smoothed gas level that Tick moves toward _targetGas; it drives both pitch and volume.
        /// </summary>
        private float _currentGas;
        private PlayableAudio _playable;
        /// <summary>
        /// Absolute gas value from the latest replication, so negative input sounds the same as
        /// positive input.
        /// </summary>
        private float _targetGas;

        public CarAudioComponent(IEntity entity, AudioManager.AudioManager audioManager)
        {
            _entity = entity as BaseEntity;
            _audioManager = audioManager;
        }

        public void LateTick()
        {
        }

        public bool IsTickable()
        {
            return true;
        }

        public bool IsLateTickable()
        {
            return false;
        }

        public void Dispose()
        {
            _entity.GetReplicationHandler().TransportReplicationHandler -= OnTransportReplicated;
            _entity.DespawnedHandler -= OnDespawned;

            _entity.ReinitializeHandler -= OnReinitialize;
        }

        public void Initialize()
        {
            _entity.GetReplicationHandler().TransportReplicationHandler += OnTransportReplicated;
            _entity.DespawnedHandler += OnDespawned;

            _entity.ReinitializeHandler += OnReinitialize;
        }

        public void Tick()
        {
            // Keeps a playing sound on the car each frame, with z flattened to 0.
            if (_playable != null && _playable.IsPlaying())
            {
                Vector3 p = _entity.transform.position;
                p.z = 0;
                _playable.transform.position = p;
            }

            // Easing stops once the current level is within 0.01 of the target, so pitch and
            // volume stay at their last values instead of updating every frame.
            if (Math.Abs(_currentGas - _targetGas) > 0.01f)
            {
                if (_targetGas > 0f)
                {
                    // Lerp with t = deltaTime closes about that fraction of the remaining gap per
                    // frame; e.g. from 0 toward 1 at 60 fps the first step gives roughly 0.017.
                    _currentGas = Mathf.Lerp(_currentGas, _targetGas, Time.deltaTime);
                }
                else
                {
                    _currentGas = Mathf.Lerp(_currentGas, _targetGas, Time.deltaTime);
                }

                if (_playable != null)
                {
                    if (_currentGas > 0.01)
                    {
                        if (!_playable.IsPlaying())
                        {
                            Vector3 p = _entity.transform.position;
                            p.z = 0;
                            _playable.transform.position = p;
                            _playable.Play();
                        }

                        // Example: gas 0.5 gives pitch 1.0 and volume 0.75; gas 1 gives pitch 1.5
                        // and volume 1.0.
                        _playable.SetPitch(0.5f + _currentGas);
                        _playable.SetVolume(0.5f + _currentGas / 2f);
                    }
                    else
                    {
                        if (_playable.IsPlaying())
                        {
                            _playable.StopPlaying();
                        }
                    }
                }
            }
        }

        private void OnTransportReplicated(TransportComponentRepl obj)
        {
            // Gas is optional in the message; a missing value leaves the previous target in place.
            if (obj.Gas != null)
            {
                _targetGas = Mathf.Abs(obj.Gas.Value);
            }
        }

        private void OnDespawned()
        {
            // Nulling the reference stops Tick from touching a released playable until the next
            // reinitialize spawns a new one.
            if (_playable != null)
            {
                _audioManager.ReleasePlayable(_playable);
                _playable = null;
            }
        }

        private void OnReinitialize()
        {
            // An entity without a Custom1 clip gets no playable, and Tick then only eases the gas
            // value.
            if (_entity.AudioSettings.Custom1 != null)
            {
                _playable = _audioManager.SpawnPlayable(_entity.AudioSettings.Custom1, AudioManager.AudioManager.EPlayMode.Loop);
            }
        }
    }
}
