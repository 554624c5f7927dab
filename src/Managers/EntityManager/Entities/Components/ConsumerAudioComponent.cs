/*
 * Plays a consumer entity's looping sound while its replicated progress is above zero, with volume
 * scaled by progress. It also plays a one-shot sound each time progress rises. OnReinitialize
 * spawns the looping playable from Custom1 and OnDespawned returns it to the audio manager, so
 * updates take effect only between those two events. Initialize must be called to attach the three
 * handlers that Dispose detaches.
 */
using System;
using Game.Managers.AudioManager;
using Game.Managers.EntityManager.Entities.Classes;
using UnityEngine;
using Zenject;
using AudioManager = Game.Managers.AudioManager.AudioManager;

namespace Game.Managers.EntityManager.Entities.Components
{
    public class ConsumerAudioComponent : IInitializable, IDisposable, IComponent
    {
        private readonly AudioManager.AudioManager _audioManager;
        private readonly BaseEntity _entity;
        private float _currentGas;
        private PlayableAudio _playable;
        private float _previousProgress;
        private float _targetGas;

        public ConsumerAudioComponent(IEntity entity, AudioManager.AudioManager audioManager)
        {
            // The cast gives null for entities that are not a BaseEntity, and the handlers read
            // AudioSettings and transform through it.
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
            _entity.GetReplicationHandler().ConsumerReplicationHandler -= OnConsumerReplicated;
            _entity.DespawnedHandler -= OnDespawned;
            _entity.ReinitializeHandler -= OnReinitialize;
        }

        public void Initialize()
        {
            _entity.GetReplicationHandler().ConsumerReplicationHandler += OnConsumerReplicated;
            _entity.DespawnedHandler += OnDespawned;
            _entity.ReinitializeHandler += OnReinitialize;
        }

        private void OnConsumerReplicated(ConsumerComponentRepl obj)
        {
            // Updates are ignored when no playable exists or progress is absent; _previousProgress
            // then keeps its last value.
            if (_playable != null && obj.Progress != null)
            {
                // Any rise over the previous value, however small, plays the Custom2 one-shot at
                // the entity's position.
                if (obj.Progress.Value > _previousProgress)
                    if (_entity.AudioSettings.Custom2 != null)
                        _audioManager.PlayNotImportant(_entity.AudioSettings.Custom2, AudioManager.AudioManager.EPlayMode.Single,
                            -1, _entity.transform.position);


                _previousProgress = obj.Progress.Value;

                UpdateFireState(obj.Progress.Value);
            }
        }

        private void UpdateFireState(float progressValue)
        {
            // Progress below 0.01 counts as off and stops the loop.
            if (progressValue < 0.01f)
            {
                if (_playable.IsPlaying())
                    _playable.StopPlaying();
            }
            else
            {
                // The position, with z set to -100, is applied only when the loop starts, not on
                // later updates.
                if (!_playable.IsPlaying())
                {
                    _playable.Play();
                    var pos = _entity.transform.position;
                    pos.z = -100;
                    _playable.transform.position = pos;
                }

                // Volume ramps linearly up to progress 0.2 and stays at full above it; e.g.
                // progress 0.1 gives volume 0.5.
                _playable.SetVolume(progressValue > 0.2f ? 1 : progressValue / 0.2f);
            }
        }

        private void OnDespawned()
        {
            if (_playable != null)
            {
                // Nulling the reference makes OnConsumerReplicated ignore updates until the next
                // reinitialization spawns a new playable.
                _audioManager.ReleasePlayable(_playable);
                _playable = null;
            }
        }

        private void OnReinitialize()
        {
            // Without Custom1 no playable exists, so this entity plays neither the loop nor the
            // Custom2 one-shot.
            if (_entity.AudioSettings.Custom1 != null)
                _playable = _audioManager.SpawnPlayable(_entity.AudioSettings.Custom1, AudioManager.AudioManager.EPlayMode.Loop);
        }
    }
}
