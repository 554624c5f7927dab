// Stand-in for the sign-in service (not rebuilt) and the accounts behind it: a provider's sign-in address carries a
// key this server issued, and opening it signs in the client that asked; a saved access token signs in again.
// Also the player's skins: free ones and the player's unlocked ones.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using ServerDefinitions;

namespace Server
{
    internal sealed partial class World
    {
        private readonly Dictionary<string, (Client Client, string Mode)> _signInKeys = new Dictionary<string, (Client, string)>();
        private readonly List<(SkinType Type, bool Locked)> _skins;

        // The accounts by access token; the servers of a group share one.
        internal Dictionary<string, Account> Accounts = new Dictionary<string, Account>();

        private static string NewKey()
        {
            return System.Guid.NewGuid().ToString("N");
        }

        private IEnumerable<MessageType> OnRequestAuthenticationData(Client client, RequestAuthenticationData request)
        {
            var key = NewKey();
            _signInKeys[key] = (client, request.Mode);
            var url = $"http://auth.game-backend.example/signin/{request.Mode}/{key}";
            return Send(client, MessageType.ResponseAuthenticationData, new ResponseAuthenticationData { Mode = request.Mode, Url = url });
        }

        // The sign-in address was opened: signs in the client that asked for it with a new account. Null for a key that
        // this server did not issue, was used already or whose client is gone.
        public string SignIn(string key)
        {
            lock (_lock)
            {
                if (!_signInKeys.Remove(key, out var pending) || !_clients.Contains(pending.Client))
                    return null;
                var account = new Account { AccessToken = NewKey() };
                lock (Accounts)
                {
                    account.Id = (Accounts.Count + 1).ToString();
                    Accounts[account.AccessToken] = account;
                }
                account.Name = $"{pending.Mode} user {account.Id}";
                Log(pending.Client, "signed in at " + pending.Mode, Authorize(pending.Client, account));
                return account.Name;
            }
        }

        private IEnumerable<MessageType> OnKeyAuthentication(Client client, RequestKeyAuthentication request)
        {
            Account account;
            lock (Accounts)
                Accounts.TryGetValue(request.Qkey, out account);
            return account == null ? Send(client, MessageType.AuthorizationFailed, new AuthorizationFailed()) : Authorize(client, account);
        }

        private IEnumerable<MessageType> Authorize(Client client, Account account)
        {
            var data = new JsonObject
            {
                ["name"] = account.Name, ["id"] = account.Id, ["access_token"] = account.AccessToken,
                ["paystation_token"] = NewKey(), ["is_paying"] = false,
            };
            return Send(client, MessageType.Authorized, new Authorized { Data = data.ToJsonString(), Uid = account.Id })
                .Concat(Send(client, MessageType.CoinsUpdated, new CoinsUpdated { Coins = client.Items?.Coins ?? StartingCoins })).ToArray();
        }

        private static List<(SkinType, bool)> LoadSkins(string dataDir)
        {
            return JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "skin.json")))["skins"].AsObject()
                .OrderBy(x => x.Value["order"].GetValue<int>())
                .Select(x => (System.Enum.Parse<SkinType>(x.Value["ty"].GetValue<string>(), true), x.Value["locked"].GetValue<bool>()))
                .ToList();
        }

        // Spawn.skin_idx is a position in the player's available skins (the free ones, in order: nothing unlocks a locked
        // skin, as no order is ever paid); the SkinType there is what the server replicates. A position past them takes
        // the first.
        private int SkinAt(int index)
        {
            var available = _skins.Where(x => !x.Locked).ToList();
            return (int)(index >= 0 && index < available.Count ? available[index] : available[0]).Type;
        }

        internal sealed class Account
        {
            public string Id;
            public string Name;
            public string AccessToken;
        }
    }
}
