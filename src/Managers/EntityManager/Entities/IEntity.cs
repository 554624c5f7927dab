/*
 * Contracts for networked entities. IEntity ties a transform to an id, a parent id, an entity
 * type, and local-player and friend flags. It takes replication and RPC messages and raises events
 * on reinitialize, on despawn, on friend-status change, and for GUI and nickname visibility and
 * GUI alpha. IGUIComponent is the component-side form of visibility and alpha. IReplicationHandler
 * raises one typed event per replicated component kind, plus gameplay events such as attack,
 * spray, interact, damage, repair and death.
 */
using System;
using Game.Managers.EntityManager.Entities.Classes;
using ServerDefinitions;
using UnityEngine;

namespace Game.Managers.EntityManager.Entities
{
    public interface IEntity
    {
        event Action ReinitializeHandler;
        event Action DespawnedHandler;
        event Action FriendStatusChangedSignal;
        
        event Action<bool> UpdateGUIVisibility;
        event Action<bool> UpdateNicknameVisibility;
        event Action<float> UpdateGUIAlpha;
        
        /// <summary>
        /// Both message kinds arrive as the same NetworkMessage type; which method is called
        /// decides how each is handled.
        /// </summary>
        void ProcessReplication(NetworkMessage message);
        void ProcessRPC(NetworkMessage message);
        Transform GetTransform();
        
        /// <summary>
        /// Ids here and in GetId and GetParentId are unsigned 64-bit values.
        /// </summary>
        void SetParentId(ulong id);
        void SetIsLocalPlayer(bool flag);
        bool GetIsLocalPlayer();
        ulong GetId();
        ulong GetParentId();
        EntityType GetEntityType();
        /// <summary>
        /// Returns the concrete EntityReplicationHandler class rather than the IReplicationHandler
        /// interface declared below.
        /// </summary>
        EntityReplicationHandler GetReplicationHandler();
        
        void Reinitialize(ulong p1);
        void OnDespawned();
        
        void SetIsFriend(bool isFriend);
        bool GetIsFriend();
        
        void SetGUIVisibility(bool flag);
        void SetNicknameVisibility(bool flag);
        
        void SetGUIAlpha(float alpha);
        
        void OnInitialized();
    }

    public interface IGUIComponent : IComponent
    {
        void SetVisibility(bool flag);
        void SetAlpha(float alpha);
    }
    
    public interface IReplicationHandler
    {
        /// <summary>
        /// Each Repl event delivers the state payload for one component kind, such as chest,
        /// transform, health or door.
        /// </summary>
        event Action<ChestComponentRepl> ChestReplicationHandler;
        event Action<TransformComponentRepl> TransformReplicationHandler;
        event Action<HealthComponentRepl> HealthReplicationHandler;
        event Action<NameComponentRepl> NameReplicationHandler;
        event Action<InventoryComponentRepl> InventoryReplicationHandler;
        event Action<DoorComponentRepl> DoorReplicationHandler;
        event Action WillBeRemovedHandler;
        event Action<float, float, uint> AttackHandler;
        event Action SprayStartHandler;
        event Action SprayStopHandler;
        event Action InteractHandler;
        /// <summary>
        /// Damage and repair events each pass a single ulong value.
        /// </summary>
        event Action<ulong> DamageReceiveHandler;
        event Action<ulong> RepairReceiveHandler;
        event Action DeathHandler;
        event Action<ExperienceComponentRepl> ExperienceReplicationHandler;
        event Action<ChildComponentRepl> ChildComponentReplicationHandler;
        event Action<AppearanceComponentRepl> AppearanceReplicationHandler;
        event Action<BadgeComponentRepl> BadgeReplicationHandler;
        event Action<FireTowerComponentRepl> FireTowerReplicationHandler;
        event Action<TransportComponentRepl> TransportReplicationHandler;
        event Action<CharacterComponentRepl> CharacterReplicationHandler;
        event Action<ConsumerComponentRepl> ConsumerReplicationHandler;
        event Action<VisibilityComponentRepl> VisibilityReplicationHandler;
        event Action<ProducerComponentRepl> ProducerReplicationHandler;
        event Action<DropComponentRepl> DropReplicationHandler;
        event Action<TrapComponentRepl> TrapReplicationHandler;
        event Action<TeamComponentRepl> TeamReplicationHandler;

        /// <summary>
        /// Same two message entry points as IEntity, taking the same NetworkMessage type.
        /// </summary>
        void ProcessRPC(NetworkMessage msg);
        void ProcessReplication(NetworkMessage msg);
    }
}
