/*
 * Turns incoming network messages for one entity into C# events. ProcessRPC handles one-off RPC
 * messages such as attacks, damage and death, while ProcessReplication handles component state
 * updates. Both switch on MessageType, cast Content to the matching payload type and call a
 * protected On method that raises the event. Listeners subscribe to the events they need, and
 * subclasses can override the On methods to react before or instead of raising them. Message types
 * not listed in a switch are dropped without error.
 */
using System;

namespace Game.Managers.EntityManager.Entities
{
    public class EntityReplicationHandler
    {
        public event Action TeleportedHandler;
        public event Action<ChestComponentRepl> ChestReplicationHandler;
        public event Action<SmelterComponentRepl> SmelterReplicationHandler;
        public event Action<TransformComponentRepl> TransformReplicationHandler;
        public event Action<HealthComponentRepl> HealthReplicationHandler;
        public event Action<ScaffoldComponentRepl> ScaffoldReplicationHandler;
        public event Action<PortalComponentRepl> PortalReplicationHandler;
        public event Action<KillCounterComponentRepl> KillCounterReplicationHandler;
        public event Action<NameComponentRepl> NameReplicationHandler;
        public event Action<InventoryComponentRepl> InventoryReplicationHandler;
        public event Action<DoorComponentRepl> DoorReplicationHandler;
        public event Action WillBeRemovedHandler;
        /// <summary>
        /// Receives PreTimeout, PostTimeout and the attack type converted to uint, in that order.
        /// </summary>
        public event Action<float, float, uint> AttackHandler;
        public event Action SprayStartHandler;
        public event Action SprayStopHandler;
        public event Action InteractHandler;
        /// <summary>
        /// Carries the From field of RPCDamageReceive; RepairReceiveHandler below does the same for
        /// RPCRepairReceive.
        /// </summary>
        public event Action<ulong> DamageReceiveHandler;
        public event Action<ulong> RepairReceiveHandler;
        public event Action DeathHandler;
        public event Action<ExperienceComponentRepl> ExperienceReplicationHandler;
        public event Action<ChildComponentRepl> ChildComponentReplicationHandler;
        public event Action<AppearanceComponentRepl> AppearanceReplicationHandler;
        public event Action<BadgeComponentRepl> BadgeReplicationHandler;
        public event Action<GrapplingComponentRepl> GrapplingReplicationHandler;
        public event Action<FireTowerComponentRepl> FireTowerReplicationHandler;
        public event Action<TransportComponentRepl> TransportReplicationHandler;
        public event Action<CharacterComponentRepl> CharacterReplicationHandler;
		public event Action<ConsumerComponentRepl> ConsumerReplicationHandler;
        public event Action<VisibilityComponentRepl> VisibilityReplicationHandler;
		public event Action<ProducerComponentRepl> ProducerReplicationHandler;
		public event Action<DropComponentRepl> DropReplicationHandler;
        public event Action<TrapComponentRepl> TrapReplicationHandler;
        public event Action<TeamComponentRepl> TeamReplicationHandler;
        public event Action HealHandler;
        public event Action HealReceiveHandler;
        /// <summary>
        /// Receives the State field of RPCSwitchMovementState.
        /// </summary>
        public event Action<uint> MoveTypeHandler;

        /// <summary>
        /// Handles RPC messages only; a replication message sent here matches no case and is
        /// ignored. Each cast assumes Content matches MessageType, and a mismatched payload throws
        /// InvalidCastException instead of being skipped.
        /// </summary>
        public void ProcessRPC(ServerDefinitions.NetworkMessage msg)
        {
            switch (msg.MessageType)
            {
                case ServerDefinitions.MessageType.RPCEntityTeleported:
                    OnRPCTeleportedHandler();
                    break;
                case ServerDefinitions.MessageType.RPCPlayerAttack:
                    // Example: an RPCPlayerAttack with PreTimeout 0.2, PostTimeout 0.5 and attack
                    // type 2 raises AttackHandler(0.2, 0.5, 2).
                    var rpcPlayerAttack = (RPCPlayerAttack) msg.Content;
                    OnAttackHandler(rpcPlayerAttack.PreTimeout, rpcPlayerAttack.PostTimeout, (uint) rpcPlayerAttack.AttackType);
                    break;
                case ServerDefinitions.MessageType.RPCPlayerInteract:
                    OnInteractHandler();
                    break;
                case ServerDefinitions.MessageType.RPCDamageReceive:
                    OnDamageReceiveHandler(((RPCDamageReceive) msg.Content).From);
                    break;
                case ServerDefinitions.MessageType.RPCRepairReceive:
                    OnRepairReceiveHandler(((RPCRepairReceive) msg.Content).From);
                    break;
                // Removal and death are separate messages with separate events, so a listener that
                // needs both must subscribe to WillBeRemovedHandler and DeathHandler.
                case ServerDefinitions.MessageType.RPCObjectWillBeRemoved:
                    OnWillBeRemovedHandler();
                    break;
                case ServerDefinitions.MessageType.RPCObjectDeath:
                    OnDeathHandler();
                    break;
                case ServerDefinitions.MessageType.RPCPlayerStartSpraying:
                    OnSprayStartHandler();
                    break;
                case ServerDefinitions.MessageType.RPCPlayerStopSpraying:
                    OnSprayStopHandler();
                    break;
                // RPCAOEHeal raises HealHandler and RPCHealReceive raises HealReceiveHandler;
                // neither reads the message content.
                case ServerDefinitions.MessageType.RPCAOEHeal:
                    OnHealHandler();
                    break;
                case ServerDefinitions.MessageType.RPCHealReceive:
                    OnHealReceiveHandler();
                    break;
                case ServerDefinitions.MessageType.RPCSwitchMovementState:
                    OnMoveTypeHandler(((RPCSwitchMovementState)msg.Content).State);
                    break;
            }
        }

        /// <summary>
        /// Private and non-virtual, so teleport handling cannot be overridden by subclasses the way
        /// the other On methods can.
        /// </summary>
        private void OnRPCTeleportedHandler()
        {
            TeleportedHandler?.Invoke();
        }

        /// <summary>
        /// Handles component replication messages; RPC types fall into the empty default. Every
        /// case follows the same pattern: cast Content to the payload type named by MessageType and
        /// hand it to the matching On method, so adding a component means adding an event, an On
        /// method and a case here.
        /// </summary>
        public void ProcessReplication(ServerDefinitions.NetworkMessage msg)
        {
            switch (msg.MessageType)
            {
                case ServerDefinitions.MessageType.TransformComponentRepl:
                    OnTransformReplicationHandler((TransformComponentRepl) msg.Content);
                    break;
                case ServerDefinitions.MessageType.HealthComponentRepl:
                    OnHealthReplicationHandler((HealthComponentRepl) msg.Content);
                    break;
                case ServerDefinitions.MessageType.ScaffoldComponentRepl:
                    OnScaffoldReplicationHandler((ScaffoldComponentRepl) msg.Content);
                    break;
                case ServerDefinitions.MessageType.PortalComponentRepl:
                    OnPortalReplicationHandler((PortalComponentRepl) msg.Content);
                    break;
                case ServerDefinitions.MessageType.DropComponentRepl:
                    OnDropReplicationHandler((DropComponentRepl) msg.Content);
                    break;
                case ServerDefinitions.MessageType.NameComponentRepl:
                    OnNameReplicationHandler((NameComponentRepl) msg.Content);
                    break;
                case ServerDefinitions.MessageType.InventoryComponentRepl:
                    OnInventoryReplicationHandler((InventoryComponentRepl) msg.Content);
                    break;
                case ServerDefinitions.MessageType.TrapComponentRepl:
                    OnTrapReplicationHandler((TrapComponentRepl)msg.Content);
                    break;
                case ServerDefinitions.MessageType.DoorComponentRepl:
                    OnDoorReplicationHandler((DoorComponentRepl)msg.Content);
                    break;
                case ServerDefinitions.MessageType.TeamComponentRepl:
                    OnTeamReplicationHandler((TeamComponentRepl)msg.Content);
                    break;
                case ServerDefinitions.MessageType.ExperienceComponentRepl:
                    OnExperienceReplicationHandler((ExperienceComponentRepl) msg.Content);
                    break;
                case ServerDefinitions.MessageType.BadgeComponentRepl:
                    OnBadgeReplicationHandler((BadgeComponentRepl) msg.Content);
                    break;
                case ServerDefinitions.MessageType.ChildComponentRepl:
                    OnChildComponentReplicationHandler((ChildComponentRepl)msg.Content);
                    break;
                case ServerDefinitions.MessageType.ChestComponentRepl:
                    OnChestReplicationHandler((ChestComponentRepl)msg.Content);
                    break;
                case ServerDefinitions.MessageType.AppearanceComponentRepl:
                    OnAppearanceReplicationHandler((AppearanceComponentRepl) msg.Content);
                    break;
                case ServerDefinitions.MessageType.FireTowerComponentRepl:
                    OnFireTowerReplicationHandler((FireTowerComponentRepl) msg.Content);
                    break;
                case ServerDefinitions.MessageType.TransportComponentRepl:
                    OnTransportReplicationHandler((TransportComponentRepl) msg.Content);
                    break;
                case ServerDefinitions.MessageType.CharacterComponentRepl:
                    OnCharacterReplicationHandler((CharacterComponentRepl) msg.Content);
                    break;
                case ServerDefinitions.MessageType.ConsumerComponentRepl:
                    OnConsumerReplicationHandler((ConsumerComponentRepl) msg.Content);
                    break;
                case ServerDefinitions.MessageType.VisibilityComponentRepl:
                    OnVisibilityReplicationHandler((VisibilityComponentRepl) msg.Content);
                    break;
                case ServerDefinitions.MessageType.ProducerComponentRepl:
                    OnProducerReplicationHandler((ProducerComponentRepl) msg.Content);
                    break;
                case ServerDefinitions.MessageType.KillCounterComponentRepl:
                    OnKillCounterReplicationHandler((KillCounterComponentRepl) msg.Content);
                    break;
                case ServerDefinitions.MessageType.SmelterComponentRepl:
                    OnSmelterReplicationHandler((SmelterComponentRepl) msg.Content);
                    break;
                case ServerDefinitions.MessageType.GrapplingComponentRepl:
                    OnGrapplingReplicationHandler((GrapplingComponentRepl)msg.Content);
                    break;
                // Unknown message types and RPC types are ignored here without being reported.
                default:
                    break;
            }
        }

        /// <summary>
        /// Called from ProcessReplication for TransformComponentRepl; an override that does not
        /// call the base keeps TransformReplicationHandler subscribers from seeing the update.
        /// </summary>
        protected virtual void OnTransformReplicationHandler(TransformComponentRepl obj)
        {
            TransformReplicationHandler?.Invoke(obj);
        }

        /// <summary>
        /// Health updates arrive here; with no subscribers the null-conditional call does nothing,
        /// so an entity without a health listener simply drops them.
        /// </summary>
        protected virtual void OnHealthReplicationHandler(HealthComponentRepl obj)
        {
            HealthReplicationHandler?.Invoke(obj);
        }

        /// <summary>
        /// Scaffold state from ProcessReplication is forwarded unchanged to
        /// ScaffoldReplicationHandler.
        /// </summary>
        protected virtual void OnScaffoldReplicationHandler(ScaffoldComponentRepl obj)
        {
            ScaffoldReplicationHandler?.Invoke(obj);
        }

        /// <summary>
        /// Portal state from ProcessReplication is forwarded unchanged to PortalReplicationHandler.
        /// </summary>
        protected virtual void OnPortalReplicationHandler(PortalComponentRepl obj)
        {
            PortalReplicationHandler?.Invoke(obj);
        }

        /// <summary>
        /// Invoked from ProcessRPC with values already pulled out of RPCPlayerAttack, so overrides
        /// see plain numbers instead of the message.
        /// </summary>
        protected virtual void OnAttackHandler(float pre, float post, uint ty)
        {
            AttackHandler?.Invoke(pre, post, ty);
        }

        /// <summary>
        /// Reached for RPCPlayerInteract; the message carries nothing that is passed on.
        /// </summary>
        protected virtual void OnInteractHandler()
        {
            InteractHandler?.Invoke();
        }

        /// <summary>
        /// Reached for DropComponentRepl from ProcessReplication; overriding this lets a subclass
        /// react to drop state before or instead of subscribers.
        /// </summary>
        protected virtual void OnDropReplicationHandler(DropComponentRepl obj)
        {
            DropReplicationHandler?.Invoke(obj);
        }

        /// <summary>
        /// Name updates from ProcessReplication go straight to NameReplicationHandler without any
        /// filtering.
        /// </summary>
        protected virtual void OnNameReplicationHandler(NameComponentRepl obj)
        {
            NameReplicationHandler?.Invoke(obj);
        }

        /// <summary>
        /// obj is the From value of the damage RPC; it is passed on untouched.
        /// </summary>
        protected virtual void OnDamageReceiveHandler(ulong obj)
        {
            DamageReceiveHandler?.Invoke(obj);
        }

        /// <summary>
        /// Inventory replication payloads are handed to subscribers exactly as cast in
        /// ProcessReplication.
        /// </summary>
        protected virtual void OnInventoryReplicationHandler(InventoryComponentRepl obj)
        {
            InventoryReplicationHandler?.Invoke(obj);
        }
        
        /// <summary>
        /// Trap state reaches subscribers only through this method, so an override must call the
        /// base to keep TrapReplicationHandler working.
        /// </summary>
        protected virtual void OnTrapReplicationHandler(TrapComponentRepl obj)
        {
            TrapReplicationHandler?.Invoke(obj);
        }

        /// <summary>
        /// Door state from ProcessReplication; with no subscriber attached the update is discarded.
        /// </summary>
        protected virtual void OnDoorReplicationHandler(DoorComponentRepl obj)
        {
            DoorReplicationHandler?.Invoke(obj);
        }

        /// <summary>
        /// Every team update is passed through; this method does no comparison with earlier state.
        /// </summary>
        protected virtual void OnTeamReplicationHandler(TeamComponentRepl obj)
        {
            TeamReplicationHandler?.Invoke(obj);
        }

        /// <summary>
        /// Reached for RPCObjectDeath; the message content is not read.
        /// </summary>
        protected virtual void OnDeathHandler()
        {
            DeathHandler?.Invoke();
        }

        /// <summary>
        /// Experience updates are forwarded without checking whether the value changed.
        /// </summary>
        protected virtual void OnExperienceReplicationHandler(ExperienceComponentRepl obj)
        {
            ExperienceReplicationHandler?.Invoke(obj);
        }
        
        /// <summary>
        /// Child component state is forwarded as cast in ProcessReplication.
        /// </summary>
        protected virtual void OnChildComponentReplicationHandler(ChildComponentRepl obj)
        {
            ChildComponentReplicationHandler?.Invoke(obj);
        }

        /// <summary>
        /// obj is the From value of RPCRepairReceive, mirroring the damage path.
        /// </summary>
        protected virtual void OnRepairReceiveHandler(ulong obj)
        {
            RepairReceiveHandler?.Invoke(obj);
        }

        /// <summary>
        /// Appearance state from ProcessReplication reaches AppearanceReplicationHandler only if
        /// this method is not overridden without calling the base.
        /// </summary>
        protected virtual void OnAppearanceReplicationHandler(AppearanceComponentRepl obj)
        {
            AppearanceReplicationHandler?.Invoke(obj);
        }

        /// <summary>
        /// Badge updates pass straight through to subscribers.
        /// </summary>
        protected virtual void OnBadgeReplicationHandler(BadgeComponentRepl obj)
        {
            BadgeReplicationHandler?.Invoke(obj);
        }

        /// <summary>
        /// Chest state is forwarded unchanged; ChestReplicationHandler is the only outlet for it.
        /// </summary>
        protected virtual void OnChestReplicationHandler(ChestComponentRepl obj)
        {
            ChestReplicationHandler?.Invoke(obj);
        }

        /// <summary>
        /// Stop and start spray RPCs are separate messages, so listeners must track the spraying
        /// state themselves from the two events.
        /// </summary>
        protected virtual void OnSprayStopHandler()
        {
            SprayStopHandler?.Invoke();
        }

        protected virtual void OnSprayStartHandler()
        {
            SprayStartHandler?.Invoke();
        }

        /// <summary>
        /// Fire tower state from ProcessReplication is forwarded unchanged.
        /// </summary>
        protected virtual void OnFireTowerReplicationHandler(FireTowerComponentRepl obj)
        {
            FireTowerReplicationHandler?.Invoke(obj);
        }

        /// <summary>
        /// Transport state from ProcessReplication, forwarded unchanged to
        /// TransportReplicationHandler.
        /// </summary>
        protected virtual void OnTransportReplicationHandler(TransportComponentRepl obj)
        {
            TransportReplicationHandler?.Invoke(obj);
        }

        /// <summary>
        /// Character state updates pass through without change.
        /// </summary>
        protected virtual void OnCharacterReplicationHandler(CharacterComponentRepl obj)
        {
            CharacterReplicationHandler?.Invoke(obj);
        }

        /// <summary>
        /// Consumer state is forwarded as cast.
        /// </summary>
        protected virtual void OnConsumerReplicationHandler(ConsumerComponentRepl obj)
        {
            ConsumerReplicationHandler?.Invoke(obj);
        }

        /// <summary>
        /// Visibility updates are forwarded for every message, including repeats of the same state.
        /// </summary>
        protected virtual void OnVisibilityReplicationHandler(VisibilityComponentRepl obj)
        {
            VisibilityReplicationHandler?.Invoke(obj);
        }

        /// <summary>
        /// Producer state from ProcessReplication passes straight to subscribers.
        /// </summary>
        protected virtual void OnProducerReplicationHandler(ProducerComponentRepl obj)
        {
            ProducerReplicationHandler?.Invoke(obj);
        }

        /// <summary>
        /// Reached for RPCObjectWillBeRemoved; nothing from the message is passed on.
        /// </summary>
        protected virtual void OnWillBeRemovedHandler()
        {
            WillBeRemovedHandler?.Invoke();
        }

        /// <summary>
        /// Kill counter updates are forwarded without interpretation.
        /// </summary>
        protected virtual void OnKillCounterReplicationHandler(KillCounterComponentRepl obj)
        {
            KillCounterReplicationHandler?.Invoke(obj);
        }

        /// <summary>
        /// Smelter state passes straight through.
        /// </summary>
        protected virtual void OnSmelterReplicationHandler(SmelterComponentRepl obj)
        {
            SmelterReplicationHandler?.Invoke(obj);
        }

        /// <summary>
        /// Reached for RPCAOEHeal with no payload.
        /// </summary>
        protected virtual void OnHealHandler()
        {
            HealHandler?.Invoke();
        }

        /// <summary>
        /// Reached for RPCHealReceive with no payload.
        /// </summary>
        protected virtual void OnHealReceiveHandler()
        {
            HealReceiveHandler?.Invoke();
        }

        /// <summary>
        /// state is the State field of RPCSwitchMovementState; no range check is made before it
        /// reaches subscribers.
        /// </summary>
        protected virtual void OnMoveTypeHandler(uint state)
        {
            MoveTypeHandler?.Invoke(state);
        }

        /// <summary>
        /// Grappling state from the last case in ProcessReplication is forwarded unchanged.
        /// </summary>
        protected virtual void OnGrapplingReplicationHandler(GrapplingComponentRepl obj)
        {
            GrapplingReplicationHandler?.Invoke(obj);
        }

    }
}
