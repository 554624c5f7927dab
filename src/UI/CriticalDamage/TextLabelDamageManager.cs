/*
 * Shows floating text over entities when the server reports a critical hit or damage through a
 * shield. Initialize starts listening for both messages, and Dispose stops. Each message looks up
 * the target entity by id and spawns a pooled label with the localized text at the entity's
 * position. DOTween then moves the label 100 units up over one second and returns it to the pool
 * when the tween completes.
 */
using System;
using DG.Tweening;
using Game.Managers.ConnectionManager;
using Game.Managers.EntityManager;
using Game.Managers.EntityManager.Entities;
using Game.Systems.LocalizationSystem;
using UnityEngine;
using Zenject;

namespace Game.UI.CriticalDamage
{
    public class TextLabelDamageManager : IInitializable, IDisposable
    {
        private readonly UITextLabelDamage.Pool _labelDamagePool;
        private readonly ConnectionManager _connectionManager;
        private readonly EntityManager _entityManager;
        private readonly LocalizationSystem _localizationSystem;
        
        public TextLabelDamageManager(UITextLabelDamage.Pool labelDamagePool,  ConnectionManager connectionManager, EntityManager entityManager, LocalizationSystem localizationSystem)
        {
            _labelDamagePool = labelDamagePool;
            _connectionManager = connectionManager;
            _entityManager = entityManager;
            _localizationSystem = localizationSystem;
        }
        
        public void Dispose()
        {
            _connectionManager?.UnlistenMessage(ServerDefinitions.MessageType.RPCCriticalDamage, OnRPCCriticalDamage);
            _connectionManager?.UnlistenMessage(ServerDefinitions.MessageType.RPCDamageThroughShield, OnRPCDamageThroughShield);
        }

        public void Initialize()
        {
            _connectionManager.ListenMessage(ServerDefinitions.MessageType.RPCCriticalDamage, OnRPCCriticalDamage);
            _connectionManager.ListenMessage(ServerDefinitions.MessageType.RPCDamageThroughShield, OnRPCDamageThroughShield);
        }
        
        private void OnRPCDamageThroughShield(ServerDefinitions.NetworkMessage obj)
        {
            RPCDamageThroughShield message = (RPCDamageThroughShield)obj.Content;
            // An id that GetById cannot resolve produces no label.
            IEntity? entity = _entityManager.GetById(message.To);
            if (entity != null)
            {
                // The label's screen position is computed once at spawn. It rises from where the
                // entity was and does not follow later entity or camera movement.
                UITextLabelDamage label = _labelDamagePool.Spawn(_localizationSystem._("damage.throughshield"), entity.GetTransform().position);
                label.GetRectTransform()
                     .DOAnchorPosY(label.GetRectTransform().anchoredPosition.y + 100, 1f).OnComplete(() => { _labelDamagePool.Despawn(label); });
            }
        }

        private void OnRPCCriticalDamage(ServerDefinitions.NetworkMessage obj)
        {
            RPCCriticalDamage message = (RPCCriticalDamage)obj.Content;
            IEntity? entity = _entityManager.GetById(message.To);
            if (entity != null)
            {
                // Same flow as the shield case; only the localization key differs.
                UITextLabelDamage label = _labelDamagePool.Spawn(_localizationSystem._("damage.critical"), entity.GetTransform().position);
                label.GetRectTransform()
                     .DOAnchorPosY(label.GetRectTransform().anchoredPosition.y + 100, 1f).OnComplete(() => { _labelDamagePool.Despawn(label); });
            }
        }
    }
}
