// Stand-in for the game's server: each player's experience and level. The level counts from 0 as RankUpdated sends it
// (the client shows it plus one) and unlocked.json's "ty" is the level that unlocks its entries; ReplicateLocalLevel,
// which the client shows as it is and holds against the craft and build data's levels, sends it plus one.
using System;
using System.Collections.Generic;
using System.Linq;
using ServerDefinitions;

namespace Server
{
    internal sealed partial class World
    {
        private readonly Dictionary<string, int> _bestLevels = new Dictionary<string, int>();

        private static int NextExperience(int level)
        {
            return 5 * (level + 1);
        }

        private IEnumerable<(int[] Items, int[] Buildings)> Unlocks(int level)
        {
            return _unlocksByLevel.Where(x => x.Key <= level).OrderBy(x => x.Key).Select(x => x.Value);
        }

        // A new life starts at level 0.
        private IEnumerable<MessageType> StartLevel(Client client)
        {
            (client.Level, client.Experience) = (0, 0);
            return Send(client, MessageType.ReplicateLocalLevel, new ReplicateLocalLevel { Level = 1 })
                .Concat(SendExperience(client));
        }

        // The player's handled actions (gathering, crafting, building) raise its experience; each level reached sends
        // its unlocks to be announced.
        private void GainExperience(Client client, int amount)
        {
            client.Experience += amount;
            while (client.Experience >= NextExperience(client.Level))
            {
                client.Experience -= NextExperience(client.Level);
                client.Level++;
                _bestLevels[client.Player.Name] = Math.Max(_bestLevels.GetValueOrDefault(client.Player.Name), client.Level);
                Send(client, MessageType.ReplicateLocalLevel, new ReplicateLocalLevel { Level = client.Level + 1 });
                if (_unlocksByLevel.TryGetValue(client.Level, out var unlocks))
                {
                    Send(client, MessageType.UnlockItems, new UnlockItems { Items = { unlocks.Items }, IsNotify = true });
                    Send(client, MessageType.UnlockBuildings, new UnlockBuildings { Buildings = { unlocks.Buildings }, IsNotify = true });
                }
            }
            SendExperience(client);
        }

        private IEnumerable<MessageType> SendExperience(Client client)
        {
            var next = NextExperience(client.Level);
            return Send(client, MessageType.ReplicateLocalExp, new ReplicateLocalExp { Exp = client.Experience / (float)next })
                .Concat(Send(client, MessageType.RankUpdated, new RankUpdated { Exp = client.Experience, NextExp = next, Level = client.Level }));
        }

        public int TopLevel(string name)
        {
            lock (_lock)
                return _bestLevels.GetValueOrDefault(name);
        }
    }
}
