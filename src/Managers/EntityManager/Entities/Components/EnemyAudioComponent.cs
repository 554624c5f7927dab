/*
 * Plays an attack sound at the entity's position whenever its attack handler fires, choosing
 * between two configured clips. Initialize attaches the handler and Dispose removes it.
 */
using System;
using Game.Managers.AudioManager;
using Game.Managers.EntityManager.Entities.Classes;
using UnityEngine;
using Zenject;
using AudioManager = Game.Managers.AudioManager.AudioManager;

namespace Game.Managers.EntityManager.Entities.Components
{
    public class EnemyAudioComponent : IInitializable, IDisposable, IComponent
    {
        private readonly AudioManager.AudioManager _audioManager;
        private readonly BaseEntity _entity;
        private readonly CharacterEquipmentComponent _equipmentController;

        public EnemyAudioComponent(IEntity entity, AudioManager.AudioManager audioManager)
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
            _entity.GetReplicationHandler().AttackHandler -= OnAttack;
        }

        public void Initialize()
        {
            _entity.GetReplicationHandler().AttackHandler += OnAttack;
        }

        private void OnAttack(float arg1, float arg2, uint arg3)
        {
            // A third argument of 0 selects Custom1 and any other value selects Custom2; the first
            // two arguments are not used.
            if (arg3 == 0)
            {
                // Each clip is optional, and every play passes a random value from 0.9 to 1.1 as
                // the last argument, so repeated attacks differ.
                if (_entity.AudioSettings.Custom1 != null)
                    _audioManager.PlayNotImportant(_entity.AudioSettings.Custom1, AudioManager.AudioManager.EPlayMode.Single, -1f,
                        _entity.GetTransform().position, UnityEngine.Random.Range(0.9f, 1.1f));
            }
            else
            {
                if (_entity.AudioSettings.Custom2 != null)
                    _audioManager.PlayNotImportant(_entity.AudioSettings.Custom2, AudioManager.AudioManager.EPlayMode.Single, -1f,
                        _entity.GetTransform().position, UnityEngine.Random.Range(0.9f, 1.1f));
            }
        }
    }
}
