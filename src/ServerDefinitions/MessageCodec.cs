/*
 * Converts between protobuf messages and a frame made of a one-byte type tag followed by the
 * message body, in both directions. Encode writes the MessageType as a single byte straight into
 * the caller's MemoryStream and serializes the body through the caller's CodedOutputStream. It
 * then flushes both and returns everything the MemoryStream holds. The two Decode overloads read
 * the leading byte back, cast it to MessageType and pick the generated parser for the rest: one
 * works on a slice given by offset and size, the other on a whole array. The frame carries no
 * length of its own, so whatever transports it must supply where each frame ends, and the three
 * switches must list the same tags for a frame to round trip.
 */
using System.IO;

using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;


namespace ServerDefinitions
{
    /// <summary>
    /// Holds no fields, so each call depends only on its arguments. The only state involved is the
    /// pair of output streams in Encode, and the caller owns both. In every Decode branch the enum
    /// member and the parsed class share a name, but only these switches tie a tag to a class; the
    /// enum itself carries no link.
    /// </summary>
    public class MessageCodec
    {
        /// <summary>
        /// Decode a NetworkMessage from a buffer, starting at the given offset.
        /// It is assumed that the data contains only one message, so the size of the message is required as well.
        /// The first byte is the message type, the rest is the message body.
        /// </summary>
        /// <param name="data">Data.</param>
        /// <param name="offset">Offset.</param>
        /// <param name="size">Size.</param>
		public NetworkMessage Decode( byte[] data, int offset, int size)
        {
            // The tag is the frame's first byte. Casting a byte to an enum never fails, so a value
            // that names no member is not rejected here; it falls through to the default branch
            // instead. A null data array or an offset outside the array throws on this read. Size
            // is not checked before the read, so a size of zero still reads data[offset].
            MessageType messageType = (MessageType)data[offset];
            // Dispatches on the tag to the parser for one message class. Every branch parses the
            // same slice and differs only in which generated parser reads it. The class chosen
            // here must therefore be the one that was serialized under this tag, because the
            // parser cannot discover the class from the body bytes.
            switch(messageType)
            {
                // Worked slice: with offset 10 and size 5, the tag is data[10] and the parser gets
                // offset 11 and length 4, which is data[11] through data[14]. Size counts the tag
                // byte, which is why the body length is size - 1 and the body start is offset + 1.
                case MessageType.SetAnalyticsData :
                    // ParseFrom reads exactly the given range, so bytes beyond it are left alone
                    // even when the array holds further frames. A size of 1 gives an empty body,
                    // which parses to a message with every field at its default. A range running
                    // past the array end, or bytes that are not a valid protobuf encoding, make
                    // the parser throw rather than return null.
                    return new NetworkMessage{ MessageType = messageType, Content = SetAnalyticsData.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.PostAnalyticsEvent :
                    // Each branch builds a new NetworkMessage that stores the tag next to the
                    // parsed Content. Callers can branch on MessageType without type-testing
                    // Content, and two calls never return the same result object.
                    return new NetworkMessage{ MessageType = messageType, Content = PostAnalyticsEvent.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.PostAnalyticsUserData :
                    return new NetworkMessage{ MessageType = messageType, Content = PostAnalyticsUserData.Parser.ParseFrom(data, offset + 1, size - 1)};
                // This request class and the response class in the next case are decoded
                // independently. The codec keeps no record of earlier frames, so pairing a
                // response with its request is up to the caller.
                case MessageType.RequestAuthenticationData :
                    return new NetworkMessage{ MessageType = messageType, Content = RequestAuthenticationData.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.ResponseAuthenticationData :
                    return new NetworkMessage{ MessageType = messageType, Content = ResponseAuthenticationData.Parser.ParseFrom(data, offset + 1, size - 1)};
                // A parser only knows the field layout of its own class and cannot tell that a
                // body was written for some other class. A wrong tag can therefore produce a
                // Content of the wrong class without any error, because protobuf skips or keeps
                // unknown fields. It throws only when a field's wire type clashes with what the
                // class expects.
                case MessageType.RequestKeyAuthentication :
                    return new NetworkMessage{ MessageType = messageType, Content = RequestKeyAuthentication.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.RequestLogout :
                    return new NetworkMessage{ MessageType = messageType, Content = RequestLogout.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.Authorized :
                    return new NetworkMessage{ MessageType = messageType, Content = Authorized.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.VKIFrameAuthentication :
                    return new NetworkMessage{ MessageType = messageType, Content = VKIFrameAuthentication.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.LoggedOut :
                    return new NetworkMessage{ MessageType = messageType, Content = LoggedOut.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.AuthorizationFailed :
                    return new NetworkMessage{ MessageType = messageType, Content = AuthorizationFailed.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.PaystationToken :
                    return new NetworkMessage{ MessageType = messageType, Content = PaystationToken.Parser.ParseFrom(data, offset + 1, size - 1)};
                // Request and response classes with related names still use separate parsers. The
                // tag alone decides which one runs; the body contents never influence the choice.
                case MessageType.InputBuildRequest :
                    return new NetworkMessage{ MessageType = messageType, Content = InputBuildRequest.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.BuildResponse :
                    return new NetworkMessage{ MessageType = messageType, Content = BuildResponse.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.InputCraftRequest :
                    return new NetworkMessage{ MessageType = messageType, Content = InputCraftRequest.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.CraftResponse :
                    return new NetworkMessage{ MessageType = messageType, Content = CraftResponse.Parser.ParseFrom(data, offset + 1, size - 1)};
                // The ComponentRepl cases from here on each have their own class and parser, and
                // the codec gives them no shared handling. A new component type needs its own case
                // here, in Encode, and in the whole-array Decode.
                case MessageType.BadgeComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = BadgeComponentRepl.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.AppearanceComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = AppearanceComponentRepl.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.BorderControllerComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = BorderControllerComponentRepl.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.BuildZoneSensorComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = BuildZoneSensorComponentRepl.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.ScaffoldComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = ScaffoldComponentRepl.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.CharacterComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = CharacterComponentRepl.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.GrapplingComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = GrapplingComponentRepl.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.ConsumerComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = ConsumerComponentRepl.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.DoorComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = DoorComponentRepl.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.DropComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = DropComponentRepl.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.ExperienceComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = ExperienceComponentRepl.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.FireTowerComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = FireTowerComponentRepl.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.HealthComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = HealthComponentRepl.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.ChildComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = ChildComponentRepl.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.InteractSearchComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = InteractSearchComponentRepl.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.ChestComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = ChestComponentRepl.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.InventoryComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = InventoryComponentRepl.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.KillCounterComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = KillCounterComponentRepl.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.NameComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = NameComponentRepl.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.PortalComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = PortalComponentRepl.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.ProducerComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = ProducerComponentRepl.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.ScoreComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = ScoreComponentRepl.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.SmelterComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = SmelterComponentRepl.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.StaminaComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = StaminaComponentRepl.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.TeamComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = TeamComponentRepl.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.TemperatureComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = TemperatureComponentRepl.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.TransformComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = TransformComponentRepl.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.TransportComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = TransportComponentRepl.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.TrapComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = TrapComponentRepl.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.VisibilityComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = VisibilityComponentRepl.Parser.ParseFrom(data, offset + 1, size - 1)};
                // The inventory replication and inventory input cases below follow the same slice
                // rule. None of these branches inspect the parsed fields, so interpreting slots,
                // cursor or chest contents is left to whoever receives the NetworkMessage.
                case MessageType.ReplicateInventory :
                    return new NetworkMessage{ MessageType = messageType, Content = ReplicateInventory.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.ReplicateInventoryActiveSlot :
                    return new NetworkMessage{ MessageType = messageType, Content = ReplicateInventoryActiveSlot.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.ReplicateInventoryHatSlot :
                    return new NetworkMessage{ MessageType = messageType, Content = ReplicateInventoryHatSlot.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.ReplicateInventoryShieldSlot :
                    return new NetworkMessage{ MessageType = messageType, Content = ReplicateInventoryShieldSlot.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.ReplicateInventoryCursor :
                    return new NetworkMessage{ MessageType = messageType, Content = ReplicateInventoryCursor.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.InputSwapItemAndCursor :
                    return new NetworkMessage{ MessageType = messageType, Content = InputSwapItemAndCursor.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.InputDropFromCursor :
                    return new NetworkMessage{ MessageType = messageType, Content = InputDropFromCursor.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.InputSwapHatAndCursor :
                    return new NetworkMessage{ MessageType = messageType, Content = InputSwapHatAndCursor.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.InputSwapShieldAndCursor :
                    return new NetworkMessage{ MessageType = messageType, Content = InputSwapShieldAndCursor.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.InputDropCurrentItem :
                    return new NetworkMessage{ MessageType = messageType, Content = InputDropCurrentItem.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.InputSelectInventoryMessage :
                    return new NetworkMessage{ MessageType = messageType, Content = InputSelectInventoryMessage.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.InputSwapChestItemAndCursor :
                    return new NetworkMessage{ MessageType = messageType, Content = InputSwapChestItemAndCursor.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.InputGetAllFromChest :
                    return new NetworkMessage{ MessageType = messageType, Content = InputGetAllFromChest.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.InputGetItemFromChest :
                    return new NetworkMessage{ MessageType = messageType, Content = InputGetItemFromChest.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.InputPutItemToChest :
                    return new NetworkMessage{ MessageType = messageType, Content = InputPutItemToChest.Parser.ParseFrom(data, offset + 1, size - 1)};
                // PackedMessage is parsed once, as a single message. This method never calls
                // itself on anything inside the result, so if the packed message's fields hold
                // further frames, the caller must decode them separately.
                case MessageType.PackedMessage :
                    return new NetworkMessage{ MessageType = messageType, Content = PackedMessage.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.ReplicateAdd :
                    return new NetworkMessage{ MessageType = messageType, Content = ReplicateAdd.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.ReplicateUpdate :
                    return new NetworkMessage{ MessageType = messageType, Content = ReplicateUpdate.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.ReplicateRemove :
                    return new NetworkMessage{ MessageType = messageType, Content = ReplicateRemove.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.InputInteract :
                    return new NetworkMessage{ MessageType = messageType, Content = InputInteract.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.InputMsg :
                    return new NetworkMessage{ MessageType = messageType, Content = InputMsg.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.SetViewportSize :
                    return new NetworkMessage{ MessageType = messageType, Content = SetViewportSize.Parser.ParseFrom(data, offset + 1, size - 1)};
                // A Ping whose body serializes to zero bytes still costs one tag byte. That gives
                // a size of 1 and an empty body slice, which parses to a default Ping.
                case MessageType.Ping :
                    return new NetworkMessage{ MessageType = messageType, Content = Ping.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.ServerIsFull :
                    return new NetworkMessage{ MessageType = messageType, Content = ServerIsFull.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.ServerBanned :
                    return new NetworkMessage{ MessageType = messageType, Content = ServerBanned.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.ServerKicked :
                    return new NetworkMessage{ MessageType = messageType, Content = ServerKicked.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.ConnectionTerminated :
                    return new NetworkMessage{ MessageType = messageType, Content = ConnectionTerminated.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.ServerLockdown :
                    return new NetworkMessage{ MessageType = messageType, Content = ServerLockdown.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.AssignId :
                    return new NetworkMessage{ MessageType = messageType, Content = AssignId.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.PlayerDespawn :
                    return new NetworkMessage{ MessageType = messageType, Content = PlayerDespawn.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.Spawn :
                    return new NetworkMessage{ MessageType = messageType, Content = Spawn.Parser.ParseFrom(data, offset + 1, size - 1)};
                // Leaderboard and LeaderboardRank are separate tags with separate classes. A frame
                // must carry the tag of the class that was actually written, because this switch
                // takes the class from the tag and nothing else.
                case MessageType.Leaderboard :
                    return new NetworkMessage{ MessageType = messageType, Content = Leaderboard.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.LeaderboardRank :
                    return new NetworkMessage{ MessageType = messageType, Content = LeaderboardRank.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.ReplicateChildAdded :
                    return new NetworkMessage{ MessageType = messageType, Content = ReplicateChildAdded.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.ReplicateChildRemoved :
                    return new NetworkMessage{ MessageType = messageType, Content = ReplicateChildRemoved.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.ReplicateLocalExp :
                    return new NetworkMessage{ MessageType = messageType, Content = ReplicateLocalExp.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.ReplicateLocalLevel :
                    return new NetworkMessage{ MessageType = messageType, Content = ReplicateLocalLevel.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.ReplicateMinimap :
                    return new NetworkMessage{ MessageType = messageType, Content = ReplicateMinimap.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.PlayerSpawn :
                    return new NetworkMessage{ MessageType = messageType, Content = PlayerSpawn.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.ChatMessageInput :
                    return new NetworkMessage{ MessageType = messageType, Content = ChatMessageInput.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.ChatMessage :
                    return new NetworkMessage{ MessageType = messageType, Content = ChatMessage.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.InputCheatMessage :
                    return new NetworkMessage{ MessageType = messageType, Content = InputCheatMessage.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.PlayerRequestDayTime :
                    return new NetworkMessage{ MessageType = messageType, Content = PlayerRequestDayTime.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.DayTimeMessage :
                    return new NetworkMessage{ MessageType = messageType, Content = DayTimeMessage.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.TeamChatMessageInput :
                    return new NetworkMessage{ MessageType = messageType, Content = TeamChatMessageInput.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.TeamChatMessage :
                    return new NetworkMessage{ MessageType = messageType, Content = TeamChatMessage.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.UnlockItems :
                    return new NetworkMessage{ MessageType = messageType, Content = UnlockItems.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.UnlockBuildings :
                    return new NetworkMessage{ MessageType = messageType, Content = UnlockBuildings.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.UnlockSkins :
                    return new NetworkMessage{ MessageType = messageType, Content = UnlockSkins.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.RequestUnlockedItems :
                    return new NetworkMessage{ MessageType = messageType, Content = RequestUnlockedItems.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.RequestUnlockedBuildings :
                    return new NetworkMessage{ MessageType = messageType, Content = RequestUnlockedBuildings.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.RequestUnlockedSkins :
                    return new NetworkMessage{ MessageType = messageType, Content = RequestUnlockedSkins.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.RankUpdated :
                    return new NetworkMessage{ MessageType = messageType, Content = RankUpdated.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.GlobalStatistics :
                    return new NetworkMessage{ MessageType = messageType, Content = GlobalStatistics.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.ConfigurationFile :
                    return new NetworkMessage{ MessageType = messageType, Content = ConfigurationFile.Parser.ParseFrom(data, offset + 1, size - 1)};
                // MapData and ConfigurationFile are parsed in one call, like the small messages
                // around them. The slice must already hold the complete body, because this method
                // never buffers, waits for or joins partial data across calls.
                case MessageType.MapData :
                    return new NetworkMessage{ MessageType = messageType, Content = MapData.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.ServerState :
                    return new NetworkMessage{ MessageType = messageType, Content = ServerState.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.CoinsUpdated :
                    return new NetworkMessage{ MessageType = messageType, Content = CoinsUpdated.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.IntegrityCheckRequest :
                    return new NetworkMessage{ MessageType = messageType, Content = IntegrityCheckRequest.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.IntegrityCheckResponse :
                    return new NetworkMessage{ MessageType = messageType, Content = IntegrityCheckResponse.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.RequestRestorePurchases :
                    return new NetworkMessage{ MessageType = messageType, Content = RequestRestorePurchases.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.PublishMessage :
                    return new NetworkMessage{ MessageType = messageType, Content = PublishMessage.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.PubSubContent :
                    return new NetworkMessage{ MessageType = messageType, Content = PubSubContent.Parser.ParseFrom(data, offset + 1, size - 1)};
                // From here the relay and client tags use the same tag-plus-body layout. Nothing
                // in the codec separates them from the other tags, so the tag value alone decides
                // which class is parsed.
                case MessageType.RelayStarted :
                    return new NetworkMessage{ MessageType = messageType, Content = RelayStarted.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.RelayAuthenticated :
                    return new NetworkMessage{ MessageType = messageType, Content = RelayAuthenticated.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.ClientConnected :
                    return new NetworkMessage{ MessageType = messageType, Content = ClientConnected.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.ClientDisconnected :
                    return new NetworkMessage{ MessageType = messageType, Content = ClientDisconnected.Parser.ParseFrom(data, offset + 1, size - 1)};
                // ClientDataReceived is decoded to its own class and no further. If one of its
                // fields holds the bytes of another frame, passing them to Decode is a separate
                // step for the caller, not something this branch does.
                case MessageType.ClientDataReceived :
                    return new NetworkMessage{ MessageType = messageType, Content = ClientDataReceived.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.ForceDisconnectClient :
                    return new NetworkMessage{ MessageType = messageType, Content = ForceDisconnectClient.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.SendDataToClient :
                    return new NetworkMessage{ MessageType = messageType, Content = SendDataToClient.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.RelayPing :
                    return new NetworkMessage{ MessageType = messageType, Content = RelayPing.Parser.ParseFrom(data, offset + 1, size - 1)};
                // The RPC tags that start here are ordinary cases as well. The codec gives them no
                // special routing, only a different parser.
                case MessageType.RPCPlayerAttack :
                    return new NetworkMessage{ MessageType = messageType, Content = RPCPlayerAttack.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.RPCPlayerStartSpraying :
                    return new NetworkMessage{ MessageType = messageType, Content = RPCPlayerStartSpraying.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.RPCPlayerStopSpraying :
                    return new NetworkMessage{ MessageType = messageType, Content = RPCPlayerStopSpraying.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.RPCPlayerInteract :
                    return new NetworkMessage{ MessageType = messageType, Content = RPCPlayerInteract.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.RPCDamageReceive :
                    return new NetworkMessage{ MessageType = messageType, Content = RPCDamageReceive.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.RPCCriticalDamage :
                    return new NetworkMessage{ MessageType = messageType, Content = RPCCriticalDamage.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.RPCDamageThroughShield :
                    return new NetworkMessage{ MessageType = messageType, Content = RPCDamageThroughShield.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.RPCObjectWillBeRemoved :
                    return new NetworkMessage{ MessageType = messageType, Content = RPCObjectWillBeRemoved.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.RPCObjectDeath :
                    return new NetworkMessage{ MessageType = messageType, Content = RPCObjectDeath.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.RPCRepairReceive :
                    return new NetworkMessage{ MessageType = messageType, Content = RPCRepairReceive.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.RPCSystemMessage :
                    return new NetworkMessage{ MessageType = messageType, Content = RPCSystemMessage.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.RPCOpenChest :
                    return new NetworkMessage{ MessageType = messageType, Content = RPCOpenChest.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.RPCNotEnoughItem :
                    return new NetworkMessage{ MessageType = messageType, Content = RPCNotEnoughItem.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.RPCItemBroken :
                    return new NetworkMessage{ MessageType = messageType, Content = RPCItemBroken.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.RPCHealReceive :
                    return new NetworkMessage{ MessageType = messageType, Content = RPCHealReceive.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.RPCAOEHeal :
                    return new NetworkMessage{ MessageType = messageType, Content = RPCAOEHeal.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.RPCSwitchMovementState :
                    return new NetworkMessage{ MessageType = messageType, Content = RPCSwitchMovementState.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.RPCEntityTeleported :
                    return new NetworkMessage{ MessageType = messageType, Content = RPCEntityTeleported.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.InputShopRequest :
                    return new NetworkMessage{ MessageType = messageType, Content = InputShopRequest.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.ShopResponse :
                    return new NetworkMessage{ MessageType = messageType, Content = ShopResponse.Parser.ParseFrom(data, offset + 1, size - 1)};
                // The team management and team navigation cases below follow the same pattern.
                // Each tag maps to exactly one class, and the result holds only what that class's
                // fields carry.
                case MessageType.SetTeamId :
                    return new NetworkMessage{ MessageType = messageType, Content = SetTeamId.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.PlayerCreateTeam :
                    return new NetworkMessage{ MessageType = messageType, Content = PlayerCreateTeam.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.PlayerJoinTeam :
                    return new NetworkMessage{ MessageType = messageType, Content = PlayerJoinTeam.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.PlayerApproveRequest :
                    return new NetworkMessage{ MessageType = messageType, Content = PlayerApproveRequest.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.PlayerDeclineRequest :
                    return new NetworkMessage{ MessageType = messageType, Content = PlayerDeclineRequest.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.PlayerLeaveTeam :
                    return new NetworkMessage{ MessageType = messageType, Content = PlayerLeaveTeam.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.PlayerKickRequest :
                    return new NetworkMessage{ MessageType = messageType, Content = PlayerKickRequest.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.PlayerTeamMembersRequest :
                    return new NetworkMessage{ MessageType = messageType, Content = PlayerTeamMembersRequest.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.PlayerTeamMembersResponse :
                    return new NetworkMessage{ MessageType = messageType, Content = PlayerTeamMembersResponse.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.PlayerTeamListRequest :
                    return new NetworkMessage{ MessageType = messageType, Content = PlayerTeamListRequest.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.PlayerTeamListResponse :
                    return new NetworkMessage{ MessageType = messageType, Content = PlayerTeamListResponse.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.NotifyTeamCreated :
                    return new NetworkMessage{ MessageType = messageType, Content = NotifyTeamCreated.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.NotifyBecomeAdmin :
                    return new NetworkMessage{ MessageType = messageType, Content = NotifyBecomeAdmin.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.NotifyTeamRemoved :
                    return new NetworkMessage{ MessageType = messageType, Content = NotifyTeamRemoved.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.NotifyJoinRequestCreated :
                    return new NetworkMessage{ MessageType = messageType, Content = NotifyJoinRequestCreated.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.NotifyJoinRequestRemoved :
                    return new NetworkMessage{ MessageType = messageType, Content = NotifyJoinRequestRemoved.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.NotifyMemberJoin :
                    return new NetworkMessage{ MessageType = messageType, Content = NotifyMemberJoin.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.NotifyMemberLeave :
                    return new NetworkMessage{ MessageType = messageType, Content = NotifyMemberLeave.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.TeamNavigationPoint :
                    return new NetworkMessage{ MessageType = messageType, Content = TeamNavigationPoint.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.TeamNavigationMember :
                    return new NetworkMessage{ MessageType = messageType, Content = TeamNavigationMember.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.TeamNavigationData :
                    return new NetworkMessage{ MessageType = messageType, Content = TeamNavigationData.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.PlayerCreateTeamNavigationPoint :
                    return new NetworkMessage{ MessageType = messageType, Content = PlayerCreateTeamNavigationPoint.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.PlayerRemoveTeamNavigationPoint :
                    return new NetworkMessage{ MessageType = messageType, Content = PlayerRemoveTeamNavigationPoint.Parser.ParseFrom(data, offset + 1, size - 1)};
                // The DoubleValue through BytesValue cases use Google.Protobuf.WellKnownTypes
                // wrappers, each a message with a single field named value. For example, a
                // DoubleValue of 0 leaves that field at its default and serializes to an empty
                // body, so its whole frame is just the tag byte.
                case MessageType.DoubleValue :
                    return new NetworkMessage{ MessageType = messageType, Content = DoubleValue.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.FloatValue :
                    return new NetworkMessage{ MessageType = messageType, Content = FloatValue.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.Int64Value :
                    return new NetworkMessage{ MessageType = messageType, Content = Int64Value.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.UInt64Value :
                    return new NetworkMessage{ MessageType = messageType, Content = UInt64Value.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.Int32Value :
                    return new NetworkMessage{ MessageType = messageType, Content = Int32Value.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.UInt32Value :
                    return new NetworkMessage{ MessageType = messageType, Content = UInt32Value.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.BoolValue :
                    return new NetworkMessage{ MessageType = messageType, Content = BoolValue.Parser.ParseFrom(data, offset + 1, size - 1)};
                case MessageType.StringValue :
                    return new NetworkMessage{ MessageType = messageType, Content = StringValue.Parser.ParseFrom(data, offset + 1, size - 1)};
                // BytesValue is the last listed tag. A new message type must be added above the
                // default branch in this method, in Encode, and in the whole-array Decode;
                // otherwise its frames come back as null here.
                case MessageType.BytesValue :
                    return new NetworkMessage{ MessageType = messageType, Content = BytesValue.Parser.ParseFrom(data, offset + 1, size - 1)};
                // Any tag with no case lands here, including byte values that name no enum member,
                // so callers must expect a null result. No body bytes are read in this branch, and
                // an unknown tag with a malformed body does not throw.
                default :
                return null;
            }
        } 
        
        /// <summary>
        /// Encode a IMessage to byte array.
        /// The message type is written as the first byte, followed by the message body.
        /// Both streams are flushed before the bytes are returned.
        /// </summary>
        /// <returns>The encode.</returns>
        /// <param name="messageType">Message type.</param>
        /// <param name="message">Message.</param>
        /// <param name="stream">Stream.</param>
        /// <param name="codedStream">Coded stream.</param>
        public byte[] Encode( MessageType messageType, IMessage message, MemoryStream stream, CodedOutputStream codedStream)
        {
            
            // The tag goes straight into stream rather than through codedStream. It lands before
            // the body only if codedStream holds no unflushed output from an earlier write, so the
            // caller must hand in a coded stream with nothing pending. The cast keeps the low
            // eight bits of the enum value, so every tag must fit in one byte for Decode's
            // single-byte read to map back to it.
            stream.WriteByte( (byte)messageType );
            
            // Every listed case performs the same write, so this switch acts as the list of tags
            // Encode accepts. A tag with no case still gets its byte written but no body. That
            // produces a one-byte frame, which Decode parses as an empty message when it lists the
            // tag and returns null for otherwise.
            switch(messageType)
            {
                // message must be an instance of the class Decode pairs with this tag, here
                // SetAnalyticsData. Encode never checks the runtime type, so a mismatch surfaces
                // on the receiving side, if at all, when that parser meets fields it cannot read.
                case MessageType.SetAnalyticsData:
                    // WriteTo writes the fields only, with no length prefix, so the frame is the
                    // tag plus the raw body. Its end must be conveyed by whatever carries it, and
                    // Decode's size parameter is where that length comes back in. Example: a
                    // 7-byte body gives an 8-byte array.
                    message.WriteTo( codedStream );
                    break;
                case MessageType.PostAnalyticsEvent:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.PostAnalyticsUserData:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.RequestAuthenticationData:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.ResponseAuthenticationData:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.RequestKeyAuthentication:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.RequestLogout:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.Authorized:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.VKIFrameAuthentication:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.LoggedOut:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.AuthorizationFailed:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.PaystationToken:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.InputBuildRequest:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.BuildResponse:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.InputCraftRequest:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.CraftResponse:
                    message.WriteTo( codedStream );
                    break;
                // The component cases follow the same pattern. Both the tag and the message come
                // from the caller, and this switch only confirms that the tag is one it knows
                // before the body is written.
                case MessageType.BadgeComponentRepl:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.AppearanceComponentRepl:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.BorderControllerComponentRepl:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.BuildZoneSensorComponentRepl:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.ScaffoldComponentRepl:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.CharacterComponentRepl:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.GrapplingComponentRepl:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.ConsumerComponentRepl:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.DoorComponentRepl:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.DropComponentRepl:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.ExperienceComponentRepl:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.FireTowerComponentRepl:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.HealthComponentRepl:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.ChildComponentRepl:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.InteractSearchComponentRepl:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.ChestComponentRepl:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.InventoryComponentRepl:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.KillCounterComponentRepl:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.NameComponentRepl:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.PortalComponentRepl:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.ProducerComponentRepl:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.ScoreComponentRepl:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.SmelterComponentRepl:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.StaminaComponentRepl:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.TeamComponentRepl:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.TemperatureComponentRepl:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.TransformComponentRepl:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.TransportComponentRepl:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.TrapComponentRepl:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.VisibilityComponentRepl:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.ReplicateInventory:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.ReplicateInventoryActiveSlot:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.ReplicateInventoryHatSlot:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.ReplicateInventoryShieldSlot:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.ReplicateInventoryCursor:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.InputSwapItemAndCursor:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.InputDropFromCursor:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.InputSwapHatAndCursor:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.InputSwapShieldAndCursor:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.InputDropCurrentItem:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.InputSelectInventoryMessage:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.InputSwapChestItemAndCursor:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.InputGetAllFromChest:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.InputGetItemFromChest:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.InputPutItemToChest:
                    message.WriteTo( codedStream );
                    break;
                // A PackedMessage is serialized as one body under one tag. Anything it contains is
                // written by its own WriteTo, not by further calls to Encode, so no inner tags are
                // added here.
                case MessageType.PackedMessage:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.ReplicateAdd:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.ReplicateUpdate:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.ReplicateRemove:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.InputInteract:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.InputMsg:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.SetViewportSize:
                    message.WriteTo( codedStream );
                    break;
                // Even a body of zero bytes gives a valid frame of length one. Decode's slice
                // logic then hands the parser an empty range, which yields a default instance.
                case MessageType.Ping:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.ServerIsFull:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.ServerBanned:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.ServerKicked:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.ConnectionTerminated:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.ServerLockdown:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.AssignId:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.PlayerDespawn:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.Spawn:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.Leaderboard:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.LeaderboardRank:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.ReplicateChildAdded:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.ReplicateChildRemoved:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.ReplicateLocalExp:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.ReplicateLocalLevel:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.ReplicateMinimap:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.PlayerSpawn:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.ChatMessageInput:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.ChatMessage:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.InputCheatMessage:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.PlayerRequestDayTime:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.DayTimeMessage:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.TeamChatMessageInput:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.TeamChatMessage:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.UnlockItems:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.UnlockBuildings:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.UnlockSkins:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.RequestUnlockedItems:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.RequestUnlockedBuildings:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.RequestUnlockedSkins:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.RankUpdated:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.GlobalStatistics:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.ConfigurationFile:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.MapData:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.ServerState:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.CoinsUpdated:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.IntegrityCheckRequest:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.IntegrityCheckResponse:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.RequestRestorePurchases:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.PublishMessage:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.PubSubContent:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.RelayStarted:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.RelayAuthenticated:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.ClientConnected:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.ClientDisconnected:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.ClientDataReceived:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.ForceDisconnectClient:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.SendDataToClient:
                    message.WriteTo( codedStream );
                    break;
                // Relay and client tags share this one-byte tag space with every other tag. The
                // receiver cannot tell a relay frame from any other frame except by the tag value.
                case MessageType.RelayPing:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.RPCPlayerAttack:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.RPCPlayerStartSpraying:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.RPCPlayerStopSpraying:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.RPCPlayerInteract:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.RPCDamageReceive:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.RPCCriticalDamage:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.RPCDamageThroughShield:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.RPCObjectWillBeRemoved:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.RPCObjectDeath:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.RPCRepairReceive:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.RPCSystemMessage:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.RPCOpenChest:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.RPCNotEnoughItem:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.RPCItemBroken:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.RPCHealReceive:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.RPCAOEHeal:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.RPCSwitchMovementState:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.RPCEntityTeleported:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.InputShopRequest:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.ShopResponse:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.SetTeamId:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.PlayerCreateTeam:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.PlayerJoinTeam:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.PlayerApproveRequest:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.PlayerDeclineRequest:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.PlayerLeaveTeam:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.PlayerKickRequest:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.PlayerTeamMembersRequest:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.PlayerTeamMembersResponse:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.PlayerTeamListRequest:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.PlayerTeamListResponse:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.NotifyTeamCreated:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.NotifyBecomeAdmin:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.NotifyTeamRemoved:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.NotifyJoinRequestCreated:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.NotifyJoinRequestRemoved:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.NotifyMemberJoin:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.NotifyMemberLeave:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.TeamNavigationPoint:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.TeamNavigationMember:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.TeamNavigationData:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.PlayerCreateTeamNavigationPoint:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.PlayerRemoveTeamNavigationPoint:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.DoubleValue:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.FloatValue:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.Int64Value:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.UInt64Value:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.Int32Value:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.UInt32Value:
                    message.WriteTo( codedStream );
                    break;
                // For the wrapper tags the message is a WellKnownTypes wrapper. A BoolValue of
                // true, for instance, encodes its single field as a key byte and a value byte, so
                // its frame is three bytes long.
                case MessageType.BoolValue:
                    message.WriteTo( codedStream );
                    break;
                case MessageType.StringValue:
                    message.WriteTo( codedStream );
                    break;
                // This is the last accepted tag. A member added to MessageType without a case here
                // keeps the byte-only behaviour described at the switch.
                case MessageType.BytesValue:
                    message.WriteTo( codedStream );
                    break;
                
            }
            
            // CodedOutputStream buffers internally, so until this flush the body may not have
            // reached stream at all. The flush must run before ToArray; otherwise the returned
            // array could hold only the tag byte, or part of the body.
            codedStream.Flush();

            // Runs after the coded flush, so every byte the coded stream pushed is already in
            // stream before its contents are copied out.
            stream.Flush();
            
            // ToArray copies everything from the start of the stream up to its length, whatever
            // Position is, so stream must be empty on entry. If 4 bytes were left from an earlier
            // call and a 3-byte frame is written now, the result is 7 bytes with the old ones
            // first. The array is a new copy, so later writes to stream do not change it.
            return stream.ToArray();
        }
        
        /// <summary>
        /// Decode a NetworkMessage from a buffer that holds exactly one message.
        /// </summary>
        /// <param name="data">Data.</param>
        public NetworkMessage Decode( byte[] data )
        {
            // The whole array is treated as one frame, so this behaves like the slice overload
            // called with offset 0 and size data.Length. An empty array throws here because there
            // is no tag byte to read, and a null array throws as well.
            MessageType messageType = (MessageType)data[0];
            // Same tag-to-class mapping as the slice overload. The two switches must stay
            // identical, or the same bytes would decode differently depending on which overload a
            // caller picks.
            switch(messageType)
            {
                // Worked frame: for a 6-byte array the tag is data[0] and the parser reads data[1]
                // through data[5], a length of 5. A 1-byte array gives length 0 and a default
                // message.
                case MessageType.SetAnalyticsData :
                    return new NetworkMessage{ MessageType = messageType, Content = SetAnalyticsData.Parser.ParseFrom(data, 1, data.Length - 1)};
                // The parser takes everything up to the array end, so trailing bytes cannot be
                // skipped. Two frames joined in one array would be read as a single body, which
                // either throws or yields misread fields.
                case MessageType.PostAnalyticsEvent :
                    return new NetworkMessage{ MessageType = messageType, Content = PostAnalyticsEvent.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.PostAnalyticsUserData :
                    return new NetworkMessage{ MessageType = messageType, Content = PostAnalyticsUserData.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.RequestAuthenticationData :
                    return new NetworkMessage{ MessageType = messageType, Content = RequestAuthenticationData.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.ResponseAuthenticationData :
                    return new NetworkMessage{ MessageType = messageType, Content = ResponseAuthenticationData.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.RequestKeyAuthentication :
                    return new NetworkMessage{ MessageType = messageType, Content = RequestKeyAuthentication.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.RequestLogout :
                    return new NetworkMessage{ MessageType = messageType, Content = RequestLogout.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.Authorized :
                    return new NetworkMessage{ MessageType = messageType, Content = Authorized.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.VKIFrameAuthentication :
                    return new NetworkMessage{ MessageType = messageType, Content = VKIFrameAuthentication.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.LoggedOut :
                    return new NetworkMessage{ MessageType = messageType, Content = LoggedOut.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.AuthorizationFailed :
                    return new NetworkMessage{ MessageType = messageType, Content = AuthorizationFailed.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.PaystationToken :
                    return new NetworkMessage{ MessageType = messageType, Content = PaystationToken.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.InputBuildRequest :
                    return new NetworkMessage{ MessageType = messageType, Content = InputBuildRequest.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.BuildResponse :
                    return new NetworkMessage{ MessageType = messageType, Content = BuildResponse.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.InputCraftRequest :
                    return new NetworkMessage{ MessageType = messageType, Content = InputCraftRequest.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.CraftResponse :
                    return new NetworkMessage{ MessageType = messageType, Content = CraftResponse.Parser.ParseFrom(data, 1, data.Length - 1)};
                // Component cases also parse to the array end, so the array passed in must be
                // exactly one frame, not a reused or pooled buffer larger than the data it holds.
                // Callers with such buffers need the offset-and-size overload.
                case MessageType.BadgeComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = BadgeComponentRepl.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.AppearanceComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = AppearanceComponentRepl.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.BorderControllerComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = BorderControllerComponentRepl.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.BuildZoneSensorComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = BuildZoneSensorComponentRepl.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.ScaffoldComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = ScaffoldComponentRepl.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.CharacterComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = CharacterComponentRepl.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.GrapplingComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = GrapplingComponentRepl.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.ConsumerComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = ConsumerComponentRepl.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.DoorComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = DoorComponentRepl.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.DropComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = DropComponentRepl.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.ExperienceComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = ExperienceComponentRepl.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.FireTowerComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = FireTowerComponentRepl.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.HealthComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = HealthComponentRepl.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.ChildComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = ChildComponentRepl.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.InteractSearchComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = InteractSearchComponentRepl.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.ChestComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = ChestComponentRepl.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.InventoryComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = InventoryComponentRepl.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.KillCounterComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = KillCounterComponentRepl.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.NameComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = NameComponentRepl.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.PortalComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = PortalComponentRepl.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.ProducerComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = ProducerComponentRepl.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.ScoreComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = ScoreComponentRepl.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.SmelterComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = SmelterComponentRepl.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.StaminaComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = StaminaComponentRepl.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.TeamComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = TeamComponentRepl.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.TemperatureComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = TemperatureComponentRepl.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.TransformComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = TransformComponentRepl.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.TransportComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = TransportComponentRepl.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.TrapComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = TrapComponentRepl.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.VisibilityComponentRepl :
                    return new NetworkMessage{ MessageType = messageType, Content = VisibilityComponentRepl.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.ReplicateInventory :
                    return new NetworkMessage{ MessageType = messageType, Content = ReplicateInventory.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.ReplicateInventoryActiveSlot :
                    return new NetworkMessage{ MessageType = messageType, Content = ReplicateInventoryActiveSlot.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.ReplicateInventoryHatSlot :
                    return new NetworkMessage{ MessageType = messageType, Content = ReplicateInventoryHatSlot.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.ReplicateInventoryShieldSlot :
                    return new NetworkMessage{ MessageType = messageType, Content = ReplicateInventoryShieldSlot.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.ReplicateInventoryCursor :
                    return new NetworkMessage{ MessageType = messageType, Content = ReplicateInventoryCursor.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.InputSwapItemAndCursor :
                    return new NetworkMessage{ MessageType = messageType, Content = InputSwapItemAndCursor.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.InputDropFromCursor :
                    return new NetworkMessage{ MessageType = messageType, Content = InputDropFromCursor.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.InputSwapHatAndCursor :
                    return new NetworkMessage{ MessageType = messageType, Content = InputSwapHatAndCursor.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.InputSwapShieldAndCursor :
                    return new NetworkMessage{ MessageType = messageType, Content = InputSwapShieldAndCursor.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.InputDropCurrentItem :
                    return new NetworkMessage{ MessageType = messageType, Content = InputDropCurrentItem.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.InputSelectInventoryMessage :
                    return new NetworkMessage{ MessageType = messageType, Content = InputSelectInventoryMessage.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.InputSwapChestItemAndCursor :
                    return new NetworkMessage{ MessageType = messageType, Content = InputSwapChestItemAndCursor.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.InputGetAllFromChest :
                    return new NetworkMessage{ MessageType = messageType, Content = InputGetAllFromChest.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.InputGetItemFromChest :
                    return new NetworkMessage{ MessageType = messageType, Content = InputGetItemFromChest.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.InputPutItemToChest :
                    return new NetworkMessage{ MessageType = messageType, Content = InputPutItemToChest.Parser.ParseFrom(data, 1, data.Length - 1)};
                // As in the slice overload, the packed message comes back as one Content. The
                // returned NetworkMessage holds no decoded inner frames.
                case MessageType.PackedMessage :
                    return new NetworkMessage{ MessageType = messageType, Content = PackedMessage.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.ReplicateAdd :
                    return new NetworkMessage{ MessageType = messageType, Content = ReplicateAdd.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.ReplicateUpdate :
                    return new NetworkMessage{ MessageType = messageType, Content = ReplicateUpdate.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.ReplicateRemove :
                    return new NetworkMessage{ MessageType = messageType, Content = ReplicateRemove.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.InputInteract :
                    return new NetworkMessage{ MessageType = messageType, Content = InputInteract.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.InputMsg :
                    return new NetworkMessage{ MessageType = messageType, Content = InputMsg.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.SetViewportSize :
                    return new NetworkMessage{ MessageType = messageType, Content = SetViewportSize.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.Ping :
                    return new NetworkMessage{ MessageType = messageType, Content = Ping.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.ServerIsFull :
                    return new NetworkMessage{ MessageType = messageType, Content = ServerIsFull.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.ServerBanned :
                    return new NetworkMessage{ MessageType = messageType, Content = ServerBanned.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.ServerKicked :
                    return new NetworkMessage{ MessageType = messageType, Content = ServerKicked.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.ConnectionTerminated :
                    return new NetworkMessage{ MessageType = messageType, Content = ConnectionTerminated.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.ServerLockdown :
                    return new NetworkMessage{ MessageType = messageType, Content = ServerLockdown.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.AssignId :
                    return new NetworkMessage{ MessageType = messageType, Content = AssignId.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.PlayerDespawn :
                    return new NetworkMessage{ MessageType = messageType, Content = PlayerDespawn.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.Spawn :
                    return new NetworkMessage{ MessageType = messageType, Content = Spawn.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.Leaderboard :
                    return new NetworkMessage{ MessageType = messageType, Content = Leaderboard.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.LeaderboardRank :
                    return new NetworkMessage{ MessageType = messageType, Content = LeaderboardRank.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.ReplicateChildAdded :
                    return new NetworkMessage{ MessageType = messageType, Content = ReplicateChildAdded.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.ReplicateChildRemoved :
                    return new NetworkMessage{ MessageType = messageType, Content = ReplicateChildRemoved.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.ReplicateLocalExp :
                    return new NetworkMessage{ MessageType = messageType, Content = ReplicateLocalExp.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.ReplicateLocalLevel :
                    return new NetworkMessage{ MessageType = messageType, Content = ReplicateLocalLevel.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.ReplicateMinimap :
                    return new NetworkMessage{ MessageType = messageType, Content = ReplicateMinimap.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.PlayerSpawn :
                    return new NetworkMessage{ MessageType = messageType, Content = PlayerSpawn.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.ChatMessageInput :
                    return new NetworkMessage{ MessageType = messageType, Content = ChatMessageInput.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.ChatMessage :
                    return new NetworkMessage{ MessageType = messageType, Content = ChatMessage.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.InputCheatMessage :
                    return new NetworkMessage{ MessageType = messageType, Content = InputCheatMessage.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.PlayerRequestDayTime :
                    return new NetworkMessage{ MessageType = messageType, Content = PlayerRequestDayTime.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.DayTimeMessage :
                    return new NetworkMessage{ MessageType = messageType, Content = DayTimeMessage.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.TeamChatMessageInput :
                    return new NetworkMessage{ MessageType = messageType, Content = TeamChatMessageInput.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.TeamChatMessage :
                    return new NetworkMessage{ MessageType = messageType, Content = TeamChatMessage.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.UnlockItems :
                    return new NetworkMessage{ MessageType = messageType, Content = UnlockItems.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.UnlockBuildings :
                    return new NetworkMessage{ MessageType = messageType, Content = UnlockBuildings.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.UnlockSkins :
                    return new NetworkMessage{ MessageType = messageType, Content = UnlockSkins.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.RequestUnlockedItems :
                    return new NetworkMessage{ MessageType = messageType, Content = RequestUnlockedItems.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.RequestUnlockedBuildings :
                    return new NetworkMessage{ MessageType = messageType, Content = RequestUnlockedBuildings.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.RequestUnlockedSkins :
                    return new NetworkMessage{ MessageType = messageType, Content = RequestUnlockedSkins.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.RankUpdated :
                    return new NetworkMessage{ MessageType = messageType, Content = RankUpdated.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.GlobalStatistics :
                    return new NetworkMessage{ MessageType = messageType, Content = GlobalStatistics.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.ConfigurationFile :
                    return new NetworkMessage{ MessageType = messageType, Content = ConfigurationFile.Parser.ParseFrom(data, 1, data.Length - 1)};
                // Large bodies such as map data are parsed in one pass from the array. There is no
                // incremental path here, so the full frame must already be in memory when this
                // runs.
                case MessageType.MapData :
                    return new NetworkMessage{ MessageType = messageType, Content = MapData.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.ServerState :
                    return new NetworkMessage{ MessageType = messageType, Content = ServerState.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.CoinsUpdated :
                    return new NetworkMessage{ MessageType = messageType, Content = CoinsUpdated.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.IntegrityCheckRequest :
                    return new NetworkMessage{ MessageType = messageType, Content = IntegrityCheckRequest.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.IntegrityCheckResponse :
                    return new NetworkMessage{ MessageType = messageType, Content = IntegrityCheckResponse.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.RequestRestorePurchases :
                    return new NetworkMessage{ MessageType = messageType, Content = RequestRestorePurchases.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.PublishMessage :
                    return new NetworkMessage{ MessageType = messageType, Content = PublishMessage.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.PubSubContent :
                    return new NetworkMessage{ MessageType = messageType, Content = PubSubContent.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.RelayStarted :
                    return new NetworkMessage{ MessageType = messageType, Content = RelayStarted.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.RelayAuthenticated :
                    return new NetworkMessage{ MessageType = messageType, Content = RelayAuthenticated.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.ClientConnected :
                    return new NetworkMessage{ MessageType = messageType, Content = ClientConnected.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.ClientDisconnected :
                    return new NetworkMessage{ MessageType = messageType, Content = ClientDisconnected.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.ClientDataReceived :
                    return new NetworkMessage{ MessageType = messageType, Content = ClientDataReceived.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.ForceDisconnectClient :
                    return new NetworkMessage{ MessageType = messageType, Content = ForceDisconnectClient.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.SendDataToClient :
                    return new NetworkMessage{ MessageType = messageType, Content = SendDataToClient.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.RelayPing :
                    return new NetworkMessage{ MessageType = messageType, Content = RelayPing.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.RPCPlayerAttack :
                    return new NetworkMessage{ MessageType = messageType, Content = RPCPlayerAttack.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.RPCPlayerStartSpraying :
                    return new NetworkMessage{ MessageType = messageType, Content = RPCPlayerStartSpraying.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.RPCPlayerStopSpraying :
                    return new NetworkMessage{ MessageType = messageType, Content = RPCPlayerStopSpraying.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.RPCPlayerInteract :
                    return new NetworkMessage{ MessageType = messageType, Content = RPCPlayerInteract.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.RPCDamageReceive :
                    return new NetworkMessage{ MessageType = messageType, Content = RPCDamageReceive.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.RPCCriticalDamage :
                    return new NetworkMessage{ MessageType = messageType, Content = RPCCriticalDamage.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.RPCDamageThroughShield :
                    return new NetworkMessage{ MessageType = messageType, Content = RPCDamageThroughShield.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.RPCObjectWillBeRemoved :
                    return new NetworkMessage{ MessageType = messageType, Content = RPCObjectWillBeRemoved.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.RPCObjectDeath :
                    return new NetworkMessage{ MessageType = messageType, Content = RPCObjectDeath.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.RPCRepairReceive :
                    return new NetworkMessage{ MessageType = messageType, Content = RPCRepairReceive.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.RPCSystemMessage :
                    return new NetworkMessage{ MessageType = messageType, Content = RPCSystemMessage.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.RPCOpenChest :
                    return new NetworkMessage{ MessageType = messageType, Content = RPCOpenChest.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.RPCNotEnoughItem :
                    return new NetworkMessage{ MessageType = messageType, Content = RPCNotEnoughItem.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.RPCItemBroken :
                    return new NetworkMessage{ MessageType = messageType, Content = RPCItemBroken.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.RPCHealReceive :
                    return new NetworkMessage{ MessageType = messageType, Content = RPCHealReceive.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.RPCAOEHeal :
                    return new NetworkMessage{ MessageType = messageType, Content = RPCAOEHeal.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.RPCSwitchMovementState :
                    return new NetworkMessage{ MessageType = messageType, Content = RPCSwitchMovementState.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.RPCEntityTeleported :
                    return new NetworkMessage{ MessageType = messageType, Content = RPCEntityTeleported.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.InputShopRequest :
                    return new NetworkMessage{ MessageType = messageType, Content = InputShopRequest.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.ShopResponse :
                    return new NetworkMessage{ MessageType = messageType, Content = ShopResponse.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.SetTeamId :
                    return new NetworkMessage{ MessageType = messageType, Content = SetTeamId.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.PlayerCreateTeam :
                    return new NetworkMessage{ MessageType = messageType, Content = PlayerCreateTeam.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.PlayerJoinTeam :
                    return new NetworkMessage{ MessageType = messageType, Content = PlayerJoinTeam.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.PlayerApproveRequest :
                    return new NetworkMessage{ MessageType = messageType, Content = PlayerApproveRequest.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.PlayerDeclineRequest :
                    return new NetworkMessage{ MessageType = messageType, Content = PlayerDeclineRequest.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.PlayerLeaveTeam :
                    return new NetworkMessage{ MessageType = messageType, Content = PlayerLeaveTeam.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.PlayerKickRequest :
                    return new NetworkMessage{ MessageType = messageType, Content = PlayerKickRequest.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.PlayerTeamMembersRequest :
                    return new NetworkMessage{ MessageType = messageType, Content = PlayerTeamMembersRequest.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.PlayerTeamMembersResponse :
                    return new NetworkMessage{ MessageType = messageType, Content = PlayerTeamMembersResponse.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.PlayerTeamListRequest :
                    return new NetworkMessage{ MessageType = messageType, Content = PlayerTeamListRequest.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.PlayerTeamListResponse :
                    return new NetworkMessage{ MessageType = messageType, Content = PlayerTeamListResponse.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.NotifyTeamCreated :
                    return new NetworkMessage{ MessageType = messageType, Content = NotifyTeamCreated.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.NotifyBecomeAdmin :
                    return new NetworkMessage{ MessageType = messageType, Content = NotifyBecomeAdmin.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.NotifyTeamRemoved :
                    return new NetworkMessage{ MessageType = messageType, Content = NotifyTeamRemoved.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.NotifyJoinRequestCreated :
                    return new NetworkMessage{ MessageType = messageType, Content = NotifyJoinRequestCreated.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.NotifyJoinRequestRemoved :
                    return new NetworkMessage{ MessageType = messageType, Content = NotifyJoinRequestRemoved.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.NotifyMemberJoin :
                    return new NetworkMessage{ MessageType = messageType, Content = NotifyMemberJoin.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.NotifyMemberLeave :
                    return new NetworkMessage{ MessageType = messageType, Content = NotifyMemberLeave.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.TeamNavigationPoint :
                    return new NetworkMessage{ MessageType = messageType, Content = TeamNavigationPoint.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.TeamNavigationMember :
                    return new NetworkMessage{ MessageType = messageType, Content = TeamNavigationMember.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.TeamNavigationData :
                    return new NetworkMessage{ MessageType = messageType, Content = TeamNavigationData.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.PlayerCreateTeamNavigationPoint :
                    return new NetworkMessage{ MessageType = messageType, Content = PlayerCreateTeamNavigationPoint.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.PlayerRemoveTeamNavigationPoint :
                    return new NetworkMessage{ MessageType = messageType, Content = PlayerRemoveTeamNavigationPoint.Parser.ParseFrom(data, 1, data.Length - 1)};
                // The wrapper cases read the single value field. A body that leaves the field out
                // yields the wrapper's default, such as 0 for an Int32Value or false for a
                // BoolValue.
                case MessageType.DoubleValue :
                    return new NetworkMessage{ MessageType = messageType, Content = DoubleValue.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.FloatValue :
                    return new NetworkMessage{ MessageType = messageType, Content = FloatValue.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.Int64Value :
                    return new NetworkMessage{ MessageType = messageType, Content = Int64Value.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.UInt64Value :
                    return new NetworkMessage{ MessageType = messageType, Content = UInt64Value.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.Int32Value :
                    return new NetworkMessage{ MessageType = messageType, Content = Int32Value.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.UInt32Value :
                    return new NetworkMessage{ MessageType = messageType, Content = UInt32Value.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.BoolValue :
                    return new NetworkMessage{ MessageType = messageType, Content = BoolValue.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.StringValue :
                    return new NetworkMessage{ MessageType = messageType, Content = StringValue.Parser.ParseFrom(data, 1, data.Length - 1)};
                case MessageType.BytesValue :
                    return new NetworkMessage{ MessageType = messageType, Content = BytesValue.Parser.ParseFrom(data, 1, data.Length - 1)};
                // Unlisted tags return null here too, matching the slice overload. A caller that
                // switches between the two overloads sees the same null for the same unknown tag.
                default :
                return null;
            }
        }
    }
}
