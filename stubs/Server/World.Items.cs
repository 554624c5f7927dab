// Stand-in for the game's server: the items (each player's inventory and coins, the chests, crafting, the shop and
// building), answered from the server's own state and its item, craft, shop and build data; plain rules, one check each.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Google.Protobuf.WellKnownTypes;
using ServerDefinitions;

namespace Server
{
    internal sealed partial class World
    {
        // The slots that the client shows: a hotbar of 6 and a grid of 39.
        private const int InventorySize = 45;
        private const int HotbarSize = 6;
        private const int ChestSize = 10;
        private const int StartingCoins = 30;
        // The client's building grid.
        private const float BuildTile = 1.28f;
        private static readonly (ItemType Type, int Count)[] StartingKit = { (ItemType.Log, 30), (ItemType.Snowball, 5), (ItemType.CrownHat, 1) };
        private static readonly Dictionary<EntityType, ItemType> Gathered = new Dictionary<EntityType, ItemType>
        {
            [EntityType.Tree] = ItemType.Log, [EntityType.Stone] = ItemType.Stone, [EntityType.GoldStone] = ItemType.Gold,
        };

        private readonly Dictionary<ItemType, JsonNode> _items = new Dictionary<ItemType, JsonNode>();
        private readonly Dictionary<ItemType, JsonNode> _recipes = new Dictionary<ItemType, JsonNode>();
        private readonly Dictionary<ItemType, JsonNode> _offers = new Dictionary<ItemType, JsonNode>();
        private readonly Dictionary<EntityType, JsonNode> _buildings = new Dictionary<EntityType, JsonNode>();

        private void LoadItems(string dataDir)
        {
            Load(dataDir, "items", _items);
            Load(dataDir, "craft", _recipes);
            Load(dataDir, "shop", _offers);
            foreach (var (_, building) in JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "build.json")))["build"].AsObject())
                _buildings[System.Enum.Parse<EntityType>(building["ty"].GetValue<string>(), true)] = building;
            foreach (var chest in _entities.Where(x => x.Type == EntityType.Chest))
                chest.Chest = NewSlots(ChestSize);
        }

        private static void Load(string dataDir, string name, Dictionary<ItemType, JsonNode> into)
        {
            foreach (var (_, entry) in JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, name + ".json")))[name].AsObject())
                into[System.Enum.Parse<ItemType>(entry["ty"].GetValue<string>(), true)] = entry;
        }

        // A new inventory with the starting kit; the coins stay with the player.
        private IEnumerable<MessageType> GiveStartingKit(Client client)
        {
            client.Items = new Inventory { Coins = client.Items?.Coins ?? StartingCoins };
            var changed = StartingKit.SelectMany(x => Give(client.Items.Slots, x.Type, x.Count)).ToList();
            return Send(client, MessageType.ReplicateInventory, Replicate(client.Items.Slots, changed))
                .Concat(Send(client, MessageType.ReplicateInventoryActiveSlot, new ReplicateInventoryActiveSlot { Index = 0 }))
                .Concat(Send(client, MessageType.CoinsUpdated, new CoinsUpdated { Coins = client.Items.Coins }));
        }

        // What the player gets from a resource it hits.
        private void GiveGathered(Client client, Entity resource)
        {
            Send(client, MessageType.ReplicateInventory, Replicate(client.Items.Slots, Give(client.Items.Slots, Gathered[resource.Type], 1)));
        }

        private IEnumerable<MessageType> HandleItems(Client client, Google.Protobuf.IMessage request)
        {
            var items = client.Items;
            if (client.Player == null || items == null)
                return Array.Empty<MessageType>();
            switch (request)
            {
                case InputSelectInventoryMessage select when select.Index >= 0 && select.Index < HotbarSize:
                    items.Active = select.Index;
                    return Send(client, MessageType.ReplicateInventoryActiveSlot, new ReplicateInventoryActiveSlot { Index = select.Index })
                        .Concat(Equipment(client));
                case InputSwapItemAndCursor swap when swap.Index >= 0 && swap.Index < InventorySize:
                    (items.Slots[swap.Index], items.Cursor) = (items.Cursor, items.Slots[swap.Index]);
                    return InventoryAndCursor(client, swap.Index);
                case InputDropFromCursor when items.Cursor.Count > 0:
                    items.Cursor = new Slot();
                    return Send(client, MessageType.ReplicateInventoryCursor, Replicate(items.Cursor));
                case InputDropCurrentItem when items.Slots[items.Active].Count > 0:
                    items.Slots[items.Active] = new Slot();
                    return Send(client, MessageType.ReplicateInventory, Replicate(items.Slots, new[] { items.Active }));
                case InputSwapHatAndCursor when items.Cursor.Count == 0 || Is(items.Cursor, "hat"):
                    (items.Hat, items.Cursor) = (items.Cursor, items.Hat);
                    return Send(client, MessageType.ReplicateInventoryHatSlot, new ReplicateInventoryHatSlot { Type = TypeOf(items.Hat) })
                        .Concat(Send(client, MessageType.ReplicateInventoryCursor, Replicate(items.Cursor))).Concat(Equipment(client));
                case InputSwapShieldAndCursor when items.Cursor.Count == 0 || Is(items.Cursor, "shield"):
                    (items.Shield, items.Cursor) = (items.Cursor, items.Shield);
                    return Send(client, MessageType.ReplicateInventoryShieldSlot, new ReplicateInventoryShieldSlot { Type = TypeOf(items.Shield), Durability = items.Shield.Durability })
                        .Concat(Send(client, MessageType.ReplicateInventoryCursor, Replicate(items.Cursor))).Concat(Equipment(client));
                case InputSwapChestItemAndCursor swap when ChestSlot(swap.Id, swap.Index) is Entity chest:
                    (chest.Chest[swap.Index], items.Cursor) = (items.Cursor, chest.Chest[swap.Index]);
                    return ChestChanged(chest).Concat(Send(client, MessageType.ReplicateInventoryCursor, Replicate(items.Cursor)));
                case InputGetItemFromChest get when ChestSlot(get.Id, get.Index) is Entity chest:
                    return MoveToInventory(client, chest, new[] { get.Index });
                case InputGetAllFromChest get when ChestSlot(get.Id, 0) is Entity chest:
                    return MoveToInventory(client, chest, Enumerable.Range(0, ChestSize));
                case InputPutItemToChest put when ChestSlot(put.Id, 0) is Entity chest && put.Index >= 0 && put.Index < InventorySize:
                    var slot = items.Slots[put.Index];
                    if (Give(chest.Chest, slot.Type, slot.Count, slot.Durability).Any())
                        items.Slots[put.Index] = new Slot();
                    return ChestChanged(chest).Concat(Send(client, MessageType.ReplicateInventory, Replicate(items.Slots, new[] { put.Index })));
                case InputCraftRequest craft when _recipes.TryGetValue((ItemType)craft.ItemType, out var recipe):
                    return Craft(client, (ItemType)craft.ItemType, Price(recipe, (int)craft.Count), (int)craft.Count);
                case InputShopRequest shop when _offers.TryGetValue((ItemType)shop.ItemType, out var offer):
                    return Buy(client, (ItemType)shop.ItemType, offer["price"].GetValue<int>() * (int)shop.Count, offer["count"].GetValue<int>() * (int)shop.Count);
                case InputBuildRequest build when _buildings.TryGetValue((EntityType)build.BuildType, out var building):
                    return Build(client, build, Price(building, 1));
                default:
                    return Array.Empty<MessageType>();
            }
        }

        private IEnumerable<MessageType> InventoryAndCursor(Client client, int index)
        {
            return Send(client, MessageType.ReplicateInventory, Replicate(client.Items.Slots, new[] { index }))
                .Concat(Send(client, MessageType.ReplicateInventoryCursor, Replicate(client.Items.Cursor)));
        }

        // What the player holds and wears, shown to all.
        private IEnumerable<MessageType> Equipment(Client client)
        {
            var items = client.Items;
            SendAll(MessageType.ReplicateUpdate, Update(client.Player, MessageType.InventoryComponentRepl, new InventoryComponentRepl
            {
                ActiveItemType = new Int32Value { Value = TypeOf(items.Slots[items.Active]) },
                ActiveHatType = new Int32Value { Value = TypeOf(items.Hat) },
                ActiveShieldType = new Int32Value { Value = TypeOf(items.Shield) },
            }));
            return new[] { MessageType.ReplicateUpdate };
        }

        // A shield in the target's shield slot takes half of a blow and wears by the whole blow; worn out, it breaks.
        private float ShieldBlow(Entity target, float amount)
        {
            var client = _clients.FirstOrDefault(x => x.Player == target);
            if (client?.Items == null || client.Items.Shield.Count == 0)
                return amount;
            var shield = client.Items.Shield;
            SendAll(MessageType.RPCDamageThroughShield, new RPCDamageThroughShield { To = target.Id });
            shield.Durability -= (int)amount;
            if (shield.Durability <= 0)
            {
                Send(client, MessageType.RPCItemBroken, new RPCItemBroken { ItemType = (int)shield.Type });
                client.Items.Shield = new Slot();
                Equipment(client);
            }
            Send(client, MessageType.ReplicateInventoryShieldSlot, new ReplicateInventoryShieldSlot { Type = TypeOf(client.Items.Shield), Durability = client.Items.Shield.Durability });
            return amount / 2;
        }

        private Entity ChestSlot(ulong id, int index)
        {
            return index >= 0 && index < ChestSize ? _entities.FirstOrDefault(x => x.Id == id && x.Chest != null) : null;
        }

        // The chest slots that fit into the inventory move there; the rest stay.
        private IEnumerable<MessageType> MoveToInventory(Client client, Entity chest, IEnumerable<int> indexes)
        {
            var changed = new List<int>();
            foreach (var index in indexes.Where(x => chest.Chest[x].Count > 0))
            {
                var slot = chest.Chest[index];
                var given = Give(client.Items.Slots, slot.Type, slot.Count, slot.Durability);
                if (given.Any())
                    chest.Chest[index] = new Slot();
                changed.AddRange(given);
            }
            return ChestChanged(chest).Concat(Send(client, MessageType.ReplicateInventory, Replicate(client.Items.Slots, changed)));
        }

        private IEnumerable<MessageType> ChestChanged(Entity chest)
        {
            SendAll(MessageType.ReplicateUpdate, Update(chest, MessageType.ChestComponentRepl, ChestGrid(chest)));
            return new[] { MessageType.ReplicateUpdate };
        }

        // The visible slot count, then slot id, count, item type and durability for each slot that holds something.
        private static ChestComponentRepl ChestGrid(Entity chest)
        {
            var grid = new ChestComponentRepl { Grid = { ChestSize } };
            for (var i = 0; i < ChestSize; i++)
            {
                if (chest.Chest[i].Count > 0)
                    grid.Grid.Add(new[] { i, chest.Chest[i].Count, (int)chest.Chest[i].Type, chest.Chest[i].Durability });
            }
            return grid;
        }

        private static (ItemType Type, int Count)[] Price(JsonNode entry, int times)
        {
            return entry["price"].AsArray().Select(x => (System.Enum.Parse<ItemType>(x["item"].GetValue<string>(), true), x["count"].GetValue<int>() * times)).ToArray();
        }

        private IEnumerable<MessageType> Craft(Client client, ItemType type, (ItemType Type, int Count)[] price, int count)
        {
            var slots = client.Items.Slots;
            var missing = price.Where(x => Count(slots, x.Type) < x.Count).ToList();
            if (missing.Count > 0)
            {
                return Send(client, MessageType.RPCNotEnoughItem, new RPCNotEnoughItem { ItemType = (int)missing[0].Type })
                    .Concat(Send(client, MessageType.CraftResponse, new CraftResponse()));
            }
            var changed = price.SelectMany(x => Take(slots, x.Type, x.Count)).Concat(Give(slots, type, count)).ToList();
            CountStatistic("craft", (int)type, count);
            GainExperience(client, count);
            return Send(client, MessageType.ReplicateInventory, Replicate(slots, changed))
                .Concat(Send(client, MessageType.CraftResponse, new CraftResponse()));
        }

        private IEnumerable<MessageType> Buy(Client client, ItemType type, int price, int count)
        {
            var items = client.Items;
            if (items.Coins < price)
            {
                return Send(client, MessageType.RPCNotEnoughItem, new RPCNotEnoughItem { ItemType = (int)ItemType.Coin })
                    .Concat(Send(client, MessageType.ShopResponse, new ShopResponse()));
            }
            items.Coins -= price;
            return Send(client, MessageType.CoinsUpdated, new CoinsUpdated { Coins = items.Coins })
                .Concat(Send(client, MessageType.ReplicateInventory, Replicate(items.Slots, Give(items.Slots, type, count))))
                .Concat(Send(client, MessageType.ShopResponse, new ShopResponse()));
        }

        // A test answers whether the tile is free; a real request also pays the price, places the building for all and
        // counts it as the player's.
        private IEnumerable<MessageType> Build(Client client, InputBuildRequest request, (ItemType Type, int Count)[] price)
        {
            var free = !_entities.Any(x => x.Type != EntityType.Player && x.Type != EntityType.Wolf && Tile(x.X) == Tile(request.X) && Tile(x.Y) == Tile(request.Y));
            var slots = client.Items.Slots;
            var missing = price.Where(x => Count(slots, x.Type) < x.Count).ToList();
            if (request.TestPass || !free || missing.Count > 0)
            {
                var sent = new List<MessageType>();
                if (!request.TestPass && missing.Count > 0)
                    sent.AddRange(Send(client, MessageType.RPCNotEnoughItem, new RPCNotEnoughItem { ItemType = (int)missing[0].Type }));
                sent.AddRange(Send(client, MessageType.BuildResponse, new BuildResponse { TestPass = request.TestPass, Flag = request.TestPass && free }));
                return sent;
            }
            var building = new Entity { Id = _nextId++, Type = (EntityType)request.BuildType, X = request.X, Y = request.Y, Health = 100, MaxHealth = 100 };
            _entities.Add(building);
            SendAll(MessageType.ReplicateAdd, Add(building));
            CountStatistic("build", (int)request.BuildType, 1);
            GainExperience(client, 1);
            return new[] { MessageType.ReplicateAdd }
                .Concat(Send(client, MessageType.ReplicateChildAdded, new ReplicateChildAdded { Id = building.Id, Ty = request.BuildType }))
                .Concat(Send(client, MessageType.ReplicateInventory, Replicate(slots, price.SelectMany(x => Take(slots, x.Type, x.Count)).ToList())))
                .Concat(Send(client, MessageType.BuildResponse, new BuildResponse { TestPass = false, Flag = true }));
        }

        private static int Tile(float position)
        {
            return (int)MathF.Floor(position / BuildTile);
        }

        private static int Count(Slot[] slots, ItemType type)
        {
            return slots.Where(x => x.Count > 0 && x.Type == type).Sum(x => x.Count);
        }

        // Into the first slot of the same item, else the first empty one; the indexes changed, none when it does not fit.
        private IEnumerable<int> Give(Slot[] slots, ItemType type, int count, int? durability = null)
        {
            var index = Array.FindIndex(slots, x => x.Count > 0 && x.Type == type);
            index = index >= 0 ? index : Array.FindIndex(slots, x => x.Count == 0);
            if (index < 0)
                return Array.Empty<int>();
            if (slots[index].Count == 0)
                slots[index] = new Slot { Type = type, Durability = durability ?? _items.GetValueOrDefault(type)?["durability"]?.GetValue<int>() ?? 0 };
            slots[index].Count += count;
            return new[] { index };
        }

        private static IEnumerable<int> Take(Slot[] slots, ItemType type, int count)
        {
            var changed = new List<int>();
            for (var i = 0; i < slots.Length && count > 0; i++)
            {
                if (slots[i].Count == 0 || slots[i].Type != type)
                    continue;
                var taken = Math.Min(count, slots[i].Count);
                slots[i].Count -= taken;
                count -= taken;
                changed.Add(i);
            }
            return changed;
        }

        // Whether the item data names the item as a kind to wear ("hat" or "shield").
        private bool Is(Slot slot, string kind)
        {
            return _items.GetValueOrDefault(slot.Type)?[kind] != null;
        }

        private static int TypeOf(Slot slot)
        {
            return slot.Count > 0 ? (int)slot.Type : -1;
        }

        private static ReplicateInventory Replicate(Slot[] slots, IEnumerable<int> indexes)
        {
            var message = new ReplicateInventory();
            foreach (var index in indexes.Distinct())
            {
                message.Index.Add(index);
                message.Count.Add(slots[index].Count);
                message.Type.Add(TypeOf(slots[index]));
                message.Durability.Add(slots[index].Durability);
            }
            return message;
        }

        private static ReplicateInventoryCursor Replicate(Slot cursor)
        {
            return new ReplicateInventoryCursor { Type = TypeOf(cursor), Count = cursor.Count, Durability = cursor.Durability };
        }

        private static Slot[] NewSlots(int count)
        {
            return Enumerable.Range(0, count).Select(_ => new Slot()).ToArray();
        }

        private sealed class Slot
        {
            public ItemType Type;
            public int Count;
            public int Durability;
        }

        private sealed class Inventory
        {
            public readonly Slot[] Slots = NewSlots(InventorySize);
            public Slot Cursor = new Slot();
            public Slot Hat = new Slot();
            public Slot Shield = new Slot();
            public int Active;
            public int Coins;
        }
    }
}
