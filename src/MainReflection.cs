/*
 * Registers the schema for a set of message types with the Google.Protobuf runtime so that each
 * message class can report its descriptor and be handled by reflection-based tools such as the
 * JSON formatter. The static constructor decodes an embedded base64 descriptor and passes it to
 * FileDescriptor.FromGeneratedCode, together with a tree of GeneratedClrTypeInfo entries that link
 * each described message to its CLR class, parser and property names. Message classes read their
 * own descriptor through Descriptor.MessageTypes by position, so the order of the entries must
 * match the order of the messages in the descriptor bytes. All of this runs once, the first time
 * anything reads Descriptor.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
/// <summary>Holder for reflection information generated from main.proto</summary>
public static class MainReflection {

  #region Descriptor
  /// <summary>
  /// Assigned only inside the static constructor. Because the runtime finishes that constructor
  /// before any outside access to the class, callers of Descriptor never see it unset.
  /// </summary>
  static pbr::FileDescriptor descriptor;
  /// <summary>
  /// Each message class reaches its own MessageDescriptor through this property. PackedMessage, for
  /// example, reads MessageTypes[0] from it.
  /// </summary>
  public static pbr::FileDescriptor Descriptor {
    // The first read of this getter from another class triggers the static constructor, which
    // fills the field before the value is returned.
    get { return descriptor; }
  }
  /// <summary>
  /// Runs once per application domain. If either the base64 decoding or FromGeneratedCode throws
  /// here, the runtime wraps the error in a TypeInitializationException, and every later use of
  /// MainReflection fails with that same error.
  /// </summary>
  static MainReflection() {
    // The descriptor is a serialized FileDescriptorProto held as base64 text, split into chunks
    // and joined again. Convert.FromBase64String throws FormatException if the joined text is not
    // valid base64.
    byte[] descriptorData = global::System.Convert.FromBase64String(
        string.Concat(
          "CgptYWluLnByb3RvIi8KDVBhY2tlZE1lc3NhZ2USDQoFc2l6ZXMYASADKA0S",
          "DwoHbWVzc2FnZRgCIAEoDCJpCgxSZXBsaWNhdGVBZGQSJwoIbWVzc2FnZXMY",
          "AiADKAsyFS5SZXBsaWNhdGVBZGQuTWVzc2FnZRIKCgJpZBgDIAEoBBIMCgR0",
          "eXBlGAQgASgNGhYKB01lc3NhZ2USCwoDbXNnGAEgASgMImEKD1JlcGxpY2F0",
          "ZVVwZGF0ZRIqCghtZXNzYWdlcxgCIAMoCzIYLlJlcGxpY2F0ZVVwZGF0ZS5N",
          "ZXNzYWdlEgoKAmlkGAMgASgEGhYKB01lc3NhZ2USCwoDbXNnGAEgASgMIh0K",
          "D1JlcGxpY2F0ZVJlbW92ZRIKCgJpZBgBIAEoBCIiCgpWZWN0b3IyTXNnEgkK",
          "AXgYASABKAISCQoBeRgCIAEoAiIPCg1JbnB1dEludGVyYWN0IlgKCElucHV0",
          "TXNnEhkKBG1vdmUYASABKAsyCy5WZWN0b3IyTXNnEhkKBGxvb2sYAiABKAsy",
          "Cy5WZWN0b3IyTXNnEhYKDnByaW1hcnlfYWN0aW9uGAMgASgIIjAKD1NldFZp",
          "ZXdwb3J0U2l6ZRINCgV3aWR0aBgBIAEoAhIOCgZoZWlnaHQYAiABKAIiFAoE",
          "UGluZxIMCgR0aW1lGAEgASgCIg4KDFNlcnZlcklzRnVsbCIOCgxTZXJ2ZXJC",
          "YW5uZWQiHgoMU2VydmVyS2lja2VkEg4KBnJlYXNvbhgBIAEoCSIWChRDb25u",
          "ZWN0aW9uVGVybWluYXRlZCIdCg5TZXJ2ZXJMb2NrZG93bhILCgNtc2cYASAB",
          "KAkiFgoIQXNzaWduSWQSCgoCaWQYASABKAQiHgoNUGxheWVyRGVzcGF3bhIN",
          "CgVzdGF0cxgBIAEoCSK0AQoFU3Bhd24SEAoIbmlja25hbWUYASABKAkSEAoI",
          "c2tpbl9pZHgYAiABKAUSGQoRcHJpbWFyeV9jb2xvcl9pZHgYAyABKAUSGwoT",
          "c2Vjb25kYXJ5X2NvbG9yX2lkeBgEIAEoBRIXCg9zdGFydF9yZXNvdXJjZXMY",
          "BSABKAgSDwoHc2Vzc2lvbhgGIAEoCRIRCglpbnRlZ3JpdHkYByABKAkSEgoK",
          "c3Bhd25fY29kZRgIIAEoCSI5CgtMZWFkZXJib2FyZBILCgNpZHMYASADKAQS",
          "DQoFbmFtZXMYAiADKAkSDgoGc2NvcmVzGAMgAygFIkAKD0xlYWRlcmJvYXJk",
          "UmFuaxIMCgRyYW5rGAEgASgNEhAKCG5pY2tuYW1lGAIgASgJEg0KBXNjb3Jl",
          "GAMgASgFIi0KE1JlcGxpY2F0ZUNoaWxkQWRkZWQSCgoCaWQYASABKAQSCgoC",
          "dHkYAiABKA0iIwoVUmVwbGljYXRlQ2hpbGRSZW1vdmVkEgoKAmlkGAEgASgE",
          "IiAKEVJlcGxpY2F0ZUxvY2FsRXhwEgsKA2V4cBgBIAEoAiIkChNSZXBsaWNh",
          "dGVMb2NhbExldmVsEg0KBWxldmVsGAEgASgFIiUKEFJlcGxpY2F0ZU1pbmlt",
          "YXASEQoJcG9zaXRpb25zGAEgASgMIh4KC1BsYXllclNwYXduEg8KB3Nlc3Np",
          "b24YASABKAkiIwoQQ2hhdE1lc3NhZ2VJbnB1dBIPCgdtZXNzYWdlGAEgASgJ",
          "IioKC0NoYXRNZXNzYWdlEgoKAmlkGAEgASgEEg8KB21lc3NhZ2UYAiABKAki",
          "OgoRSW5wdXRDaGVhdE1lc3NhZ2USDwoHY29tbWFuZBgBIAEoCRIJCgF4GAIg",
          "ASgCEgkKAXkYAyABKAIiFgoUUGxheWVyUmVxdWVzdERheVRpbWUiHgoORGF5",
          "VGltZU1lc3NhZ2USDAoEaG91chgBIAEoAiInChRUZWFtQ2hhdE1lc3NhZ2VJ",
          "bnB1dBIPCgdtZXNzYWdlGAIgASgJIlsKD1RlYW1DaGF0TWVzc2FnZRIKCgJp",
          "ZBgBIAEoBBIQCghuaWNrbmFtZRgCIAEoCRIZChFwcmltYXJ5X2NvbG9yX2lk",
          "eBgDIAEoBRIPCgdtZXNzYWdlGAQgASgJIi8KC1VubG9ja0l0ZW1zEg0KBWl0",
          "ZW1zGAEgAygFEhEKCWlzX25vdGlmeRgCIAEoCCI3Cg9VbmxvY2tCdWlsZGlu",
          "Z3MSEQoJYnVpbGRpbmdzGAEgAygFEhEKCWlzX25vdGlmeRgCIAEoCCIcCgtV",
          "bmxvY2tTa2lucxINCgVza2lucxgBIAMoBSIWChRSZXF1ZXN0VW5sb2NrZWRJ",
          "dGVtcyIaChhSZXF1ZXN0VW5sb2NrZWRCdWlsZGluZ3MiFgoUUmVxdWVzdFVu",
          "bG9ja2VkU2tpbnMiOwoLUmFua1VwZGF0ZWQSCwoDZXhwGAEgASgFEhAKCG5l",
          "eHRfZXhwGAIgASgFEg0KBWxldmVsGAMgASgFIiAKEEdsb2JhbFN0YXRpc3Rp",
          "Y3MSDAoEanNvbhgBIAEoCSKlAQoRQ29uZmlndXJhdGlvbkZpbGUSMQoKY29u",
          "ZmlnVHlwZRgBIAEoDjIdLkNvbmZpZ3VyYXRpb25GaWxlLkNvbmZpZ1R5cGUS",
          "DAoEZGF0YRgCIAEoDCJPCgpDb25maWdUeXBlEgkKBUJVSUxEEAASCQoFQ1JB",
          "RlQQARIJCgVJVEVNUxACEgwKCFVOTE9DS0VEEAMSCAoEU0hPUBAEEggKBFNL",
          "SU4QBSJzCgdNYXBEYXRhEgkKAXgYASADKAUSCQoBeRgCIAMoBRIKCgJ0eRgD",
          "IAMoDRISCgp0aWxlX3dpZHRoGAQgASgFEhMKC3RpbGVfaGVpZ2h0GAUgASgF",
          "Eg0KBXdpZHRoGAYgASgFEg4KBmhlaWdodBgHIAEoBSIeCgtTZXJ2ZXJTdGF0",
          "ZRIPCgdtZXNzYWdlGAEgASgJIh0KDENvaW5zVXBkYXRlZBINCgVjb2lucxgB",
          "IAEoBSIoChVJbnRlZ3JpdHlDaGVja1JlcXVlc3QSDwoHcmVxdWVzdBgBIAEo",
          "CSI7ChZJbnRlZ3JpdHlDaGVja1Jlc3BvbnNlEg8KB3JlcXVlc3QYASABKAkS",
          "EAoIcmVzcG9uc2UYAiABKAkiGQoXUmVxdWVzdFJlc3RvcmVQdXJjaGFzZXNi",
          "BnByb3RvMw=="));
    // FromGeneratedCode parses the bytes and pairs each described message with one
    // GeneratedClrTypeInfo, matching them by position. The empty array means no other file
    // descriptors are supplied for name resolution. The root info's null first argument means
    // there are no top-level enums. Each child entry takes, in order: the CLR type, its parser,
    // the property names in field order, the oneof names, the nested enum types and the nested
    // message infos. ReplicateAdd and ReplicateUpdate carry a nested Message type, and
    // ConfigurationFile carries the ConfigType enum. Entries with a null name list have no fields.
    // The PackedMessage entry comes first and lists Sizes and Message, which line up with its
    // field numbers 1 and 2.
    descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
        new pbr::FileDescriptor[] { },
        new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
          new pbr::GeneratedClrTypeInfo(typeof(global::PackedMessage), global::PackedMessage.Parser, new[]{ "Sizes", "Message" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::ReplicateAdd), global::ReplicateAdd.Parser, new[]{ "Messages", "Id", "Type" }, null, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::ReplicateAdd.Types.Message), global::ReplicateAdd.Types.Message.Parser, new[]{ "Msg" }, null, null, null)}),
          new pbr::GeneratedClrTypeInfo(typeof(global::ReplicateUpdate), global::ReplicateUpdate.Parser, new[]{ "Messages", "Id" }, null, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::ReplicateUpdate.Types.Message), global::ReplicateUpdate.Types.Message.Parser, new[]{ "Msg" }, null, null, null)}),
          new pbr::GeneratedClrTypeInfo(typeof(global::ReplicateRemove), global::ReplicateRemove.Parser, new[]{ "Id" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::Vector2Msg), global::Vector2Msg.Parser, new[]{ "X", "Y" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::InputInteract), global::InputInteract.Parser, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::InputMsg), global::InputMsg.Parser, new[]{ "Move", "Look", "PrimaryAction" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::SetViewportSize), global::SetViewportSize.Parser, new[]{ "Width", "Height" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::Ping), global::Ping.Parser, new[]{ "Time" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::ServerIsFull), global::ServerIsFull.Parser, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::ServerBanned), global::ServerBanned.Parser, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::ServerKicked), global::ServerKicked.Parser, new[]{ "Reason" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::ConnectionTerminated), global::ConnectionTerminated.Parser, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::ServerLockdown), global::ServerLockdown.Parser, new[]{ "Msg" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::AssignId), global::AssignId.Parser, new[]{ "Id" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::PlayerDespawn), global::PlayerDespawn.Parser, new[]{ "Stats" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::Spawn), global::Spawn.Parser, new[]{ "Nickname", "SkinIdx", "PrimaryColorIdx", "SecondaryColorIdx", "StartResources", "Session", "Integrity", "SpawnCode" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::Leaderboard), global::Leaderboard.Parser, new[]{ "Ids", "Names", "Scores" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::LeaderboardRank), global::LeaderboardRank.Parser, new[]{ "Rank", "Nickname", "Score" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::ReplicateChildAdded), global::ReplicateChildAdded.Parser, new[]{ "Id", "Ty" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::ReplicateChildRemoved), global::ReplicateChildRemoved.Parser, new[]{ "Id" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::ReplicateLocalExp), global::ReplicateLocalExp.Parser, new[]{ "Exp" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::ReplicateLocalLevel), global::ReplicateLocalLevel.Parser, new[]{ "Level" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::ReplicateMinimap), global::ReplicateMinimap.Parser, new[]{ "Positions" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::PlayerSpawn), global::PlayerSpawn.Parser, new[]{ "Session" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::ChatMessageInput), global::ChatMessageInput.Parser, new[]{ "Message" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::ChatMessage), global::ChatMessage.Parser, new[]{ "Id", "Message" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::InputCheatMessage), global::InputCheatMessage.Parser, new[]{ "Command", "X", "Y" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::PlayerRequestDayTime), global::PlayerRequestDayTime.Parser, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::DayTimeMessage), global::DayTimeMessage.Parser, new[]{ "Hour" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TeamChatMessageInput), global::TeamChatMessageInput.Parser, new[]{ "Message" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TeamChatMessage), global::TeamChatMessage.Parser, new[]{ "Id", "Nickname", "PrimaryColorIdx", "Message" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::UnlockItems), global::UnlockItems.Parser, new[]{ "Items", "IsNotify" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::UnlockBuildings), global::UnlockBuildings.Parser, new[]{ "Buildings", "IsNotify" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::UnlockSkins), global::UnlockSkins.Parser, new[]{ "Skins" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::RequestUnlockedItems), global::RequestUnlockedItems.Parser, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::RequestUnlockedBuildings), global::RequestUnlockedBuildings.Parser, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::RequestUnlockedSkins), global::RequestUnlockedSkins.Parser, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::RankUpdated), global::RankUpdated.Parser, new[]{ "Exp", "NextExp", "Level" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::GlobalStatistics), global::GlobalStatistics.Parser, new[]{ "Json" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::ConfigurationFile), global::ConfigurationFile.Parser, new[]{ "ConfigType", "Data" }, null, new[]{ typeof(global::ConfigurationFile.Types.ConfigType) }, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::MapData), global::MapData.Parser, new[]{ "X", "Y", "Ty", "TileWidth", "TileHeight", "Width", "Height" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::ServerState), global::ServerState.Parser, new[]{ "Message" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::CoinsUpdated), global::CoinsUpdated.Parser, new[]{ "Coins" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::IntegrityCheckRequest), global::IntegrityCheckRequest.Parser, new[]{ "Request" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::IntegrityCheckResponse), global::IntegrityCheckResponse.Parser, new[]{ "Request", "Response" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::RequestRestorePurchases), global::RequestRestorePurchases.Parser, null, null, null, null)
        }));
  }
  #endregion
}
#endregion Designer generated code
