/*
 * Plays one-shot effects at an entity's position when the replication handler reports that the
 * entity healed something or received healing. Each event maps to its own effect object, and an
 * event whose effect was not supplied does nothing. The position is passed as a Vector3 value read
 * at the moment of the event, so the provider keeps no link to the entity.
 */
using System;
using Game.Effects.FXPlayer;
using Game.Managers.EntityManager.Entities.Classes;
using UnityEngine;

namespace Game.Managers.EntityManager.Entities.Components
{
    public class HealEffectComponent : IDisposable, IComponent
    {
        private readonly IEntity _entity;
        private readonly FXPlayer _fxPlayer;
        private readonly GameObject _healEffect;
        private readonly GameObject _healReceiveEffect;

        private EntityManager _entityManager;

        public HealEffectComponent(IEntity entity, FXPlayer fxPlayer, GameObject healEffect, GameObject healReceiveEffect)
        {
            _entity = entity;
            _fxPlayer = fxPlayer;
            _healEffect = healEffect;
            _healReceiveEffect = healReceiveEffect;

            // Both subscriptions are removed again in Dispose.
            _entity.GetReplicationHandler().HealHandler += OnHeal;
            _entity.GetReplicationHandler().HealReceiveHandler += OnHealReceive;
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
            _entity.GetReplicationHandler().HealHandler -= OnHeal;
            _entity.GetReplicationHandler().HealReceiveHandler -= OnHealReceive;
        }

        private void OnHeal()
        {
            // Either effect may be null for entities that have no such visual.
            if (_healEffect != null)
            {
                _fxPlayer.Play(_healEffect, new VectorPositionProvider(_entity.GetTransform().position));
            }
        }

        private void OnHealReceive()
        {
            if (_healReceiveEffect != null)
            {
                _fxPlayer.Play(_healReceiveEffect, new VectorPositionProvider(_entity.GetTransform().position));
            }
        }
    }
}
