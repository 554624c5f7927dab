// Stand-in for the game's server: the player's own actions, attack and interact; plain rules, one check each.
using System;
using System.Collections.Generic;
using System.Linq;
using Google.Protobuf.WellKnownTypes;
using ServerDefinitions;

namespace Server
{
    internal sealed partial class World
    {
        private const float AttackReach = 2f;
        private const float AttackDamage = 20f;
        private const float InteractReach = 2.5f;
        private const float BorderZone = 3f;
        private const float MaxStamina = 100f;
        private const float StaminaSpent = 10f;
        private const float StaminaRegained = 20f;
        private const float MiddayTemperature = 60f;
        private const int CriticalEvery = 3;
        private static readonly TimeSpan InteractRepeat = TimeSpan.FromSeconds(1);

        // The rising edge of the primary action: the attack is shown to all, and hits the nearest entity in reach.
        private IEnumerable<MessageType> Attack(Client client)
        {
            var player = client.Player;
            client.Condition.Hits++;
            SendAll(MessageType.RPCPlayerAttack, new RPCPlayerAttack { Id = player.Id, PreTimeout = 0.2f, PostTimeout = 0.3f });
            var target = _entities.Where(x => x != player && Distance(x, player) <= AttackReach).OrderBy(x => Distance(x, player)).FirstOrDefault();
            if (target == null)
                return new[] { MessageType.RPCPlayerAttack };
            if (Gathered.ContainsKey(target.Type))
            {
                // A resource is not worn down: it shakes and gives its item.
                SendAll(MessageType.RPCDamageReceive, new RPCDamageReceive { To = target.Id, From = player.Id });
                Gather(client, target);
            }
            else if (client.Condition.Hits % CriticalEvery == 0)
            {
                // Every third blow is a critical one, twice as hard.
                SendAll(MessageType.RPCCriticalDamage, new RPCCriticalDamage { To = target.Id });
                Damage(target, 2 * AttackDamage, player);
            }
            else
            {
                Damage(target, AttackDamage, player);
            }
            return new[] { MessageType.RPCPlayerAttack, MessageType.RPCDamageReceive };
        }

        // What the player gets from a resource.
        private void Gather(Client client, Entity resource)
        {
            GiveGathered(client, resource);
            CountStatistic("gather", (int)Gathered[resource.Type], 1);
            GainExperience(client, 1);
        }

        // The nearest door or chest in reach is offered; the offer is repeated, as the game drops a target it does not
        // know yet, and withdrawn once, when nothing is in reach.
        private void SearchInteract(Client client)
        {
            var player = client.Player;
            var target = _entities.Where(x => (x.Type == EntityType.WoodDoor || x.Type == EntityType.Chest) && Distance(x, player) <= InteractReach)
                .OrderBy(x => Distance(x, player)).FirstOrDefault();
            if (target == client.InteractTarget && (target == null || DateTime.UtcNow - client.InteractSent < InteractRepeat))
                return;
            client.InteractTarget = target;
            client.InteractSent = DateTime.UtcNow;
            Send(client, MessageType.InteractSearchComponentRepl, target == null ? new InteractSearchComponentRepl() : new InteractSearchComponentRepl
            {
                CurrentTarget = new UInt64Value { Value = target.Id },
                CurrentInteractLabel = new UInt32Value { Value = (uint)InteractLabel(target) },
            });
        }

        // Stamina is spent while moving and regained at rest; the temperature follows the day, warmest at 14 and
        // coldest at 2; the map's edge is the border. Each is sent when it changes (and so first after the spawn).
        private void UpdateCondition(Client client)
        {
            var condition = client.Condition;
            var player = client.Player;
            var moving = client.Move != (0, 0);
            condition.Stamina = Math.Clamp(condition.Stamina + (moving ? -StaminaSpent : StaminaRegained) * TickSeconds, 0, MaxStamina);
            if ((int)condition.Stamina != condition.SentStamina)
            {
                condition.SentStamina = (int)condition.Stamina;
                Send(client, MessageType.StaminaComponentRepl, new StaminaComponentRepl
                {
                    Stamina = new FloatValue { Value = condition.SentStamina }, MaxStamina = new FloatValue { Value = MaxStamina },
                });
            }
            var temperature = (int)(MiddayTemperature * MathF.Cos((Hour() - 14) / 24 * 2 * MathF.PI));
            if (temperature != condition.SentTemperature)
            {
                condition.SentTemperature = temperature;
                Send(client, MessageType.TemperatureComponentRepl, new TemperatureComponentRepl { Temperature = new FloatValue { Value = temperature } });
            }
            var inBorders = player.X >= 0 && player.X <= MapSize && player.Y >= 0 && player.Y <= MapSize;
            if (inBorders != condition.SentInBorders)
            {
                condition.SentInBorders = inBorders;
                Send(client, MessageType.BorderControllerComponentRepl, new BorderControllerComponentRepl { IsInBorders = new BoolValue { Value = inBorders } });
            }
        }

        private sealed class Condition
        {
            public float Stamina = MaxStamina;
            public int SentStamina = -1;
            public int SentTemperature = int.MinValue;
            public bool? SentInBorders;
            public int Hits;
        }

        private static InteractLabelType InteractLabel(Entity target)
        {
            if (target.Type == EntityType.Chest)
                return InteractLabelType.OpenChest;
            return target.IsOpened ? InteractLabelType.CloseDoor : InteractLabelType.OpenDoor;
        }

        private IEnumerable<MessageType> Interact(Client client)
        {
            var target = client.InteractTarget;
            if (client.Player == null || target == null || !_entities.Contains(target))
                return Array.Empty<MessageType>();
            SendAll(MessageType.RPCPlayerInteract, new RPCPlayerInteract { Id = client.Player.Id });
            if (target.Type == EntityType.WoodDoor)
            {
                target.IsOpened = !target.IsOpened;
                SendAll(MessageType.ReplicateUpdate, Update(target, MessageType.DoorComponentRepl, new DoorComponentRepl { IsOpened = new BoolValue { Value = target.IsOpened } }));
                // The offer now reads the other way.
                client.InteractTarget = null;
                SearchInteract(client);
                return new[] { MessageType.RPCPlayerInteract, MessageType.ReplicateUpdate, MessageType.InteractSearchComponentRepl };
            }
            // A chest opens its window for this player; the chest's slots came with the chest.
            return new[] { MessageType.RPCPlayerInteract }.Concat(Send(client, MessageType.RPCOpenChest, new RPCOpenChest { Id = target.Id }));
        }
    }
}
