/*
 * Defines protocol buffer support for replicated component state. GeneratedReflection builds one
 * file descriptor from embedded bytes and links it to C# message types. AppearanceComponentRepl is
 * a message with three optional Int32Value fields. The message reaches the shared descriptor
 * through its Descriptor property. WriteTo, CalculateSize and the stream MergeFrom use hard-coded
 * wire tags that must agree with the field number constants. Each field is a wrapper message
 * rather than a plain int, so a null field stays distinct from a zero value and is left off the
 * wire. Fields the parser does not recognise are kept in an UnknownFieldSet and written back out.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#region Reflection
/// <summary>
/// Holds the file-level descriptor shared by every message type it lists, and builds it in the
/// static constructor, which the runtime runs once before first use.
/// </summary>
public static class GeneratedReflection {

  #region Descriptor
  /// <summary>
  /// Message types read this property to find their own MessageDescriptor by position, so it must
  /// be fully built before any of them answers a Descriptor query.
  /// </summary>
  public static pbr::FileDescriptor Descriptor {
    get { return descriptor; }
  }
  /// <summary>
  /// Set only by the static constructor; nothing else assigns it.
  /// </summary>
  private static pbr::FileDescriptor descriptor;

  /// <summary>
  /// Decodes the embedded descriptor bytes, then hands them to FileDescriptor.FromGeneratedCode
  /// together with the wrapper-types descriptor as a dependency. The nested GeneratedClrTypeInfo
  /// list pairs each message type with its parser and its property names. Its order is the index
  /// order that each message's Descriptor property relies on.
  /// </summary>
  static GeneratedReflection() {
    // The Base64 text is split into chunks and concatenated before decoding. The whole text is one
    // payload, and changing any chunk changes the decoded descriptor.
    byte[] descriptorData = global::System.Convert.FromBase64String(
        string.Concat(
          "Cg9nZW5lcmF0ZWQucHJvdG8aDndyYXBwZXJzLnByb3RvIroBChdBcHBlYXJh",
          "bmNlQ29tcG9uZW50UmVwbBItCghza2luX2lkeBgBIAEoCzIbLmdvb2dsZS5w",
          "cm90b2J1Zi5JbnQzMlZhbHVlEjYKEXByaW1hcnlfY29sb3JfaWR4GAIgASgL",
          "MhsuZ29vZ2xlLnByb3RvYnVmLkludDMyVmFsdWUSOAoTc2Vjb25kYXJ5X2Nv",
          "bG9yX2lkeBgDIAEoCzIbLmdvb2dsZS5wcm90b2J1Zi5JbnQzMlZhbHVlIlIK",
          "HUJvcmRlckNvbnRyb2xsZXJDb21wb25lbnRSZXBsEjEKDWlzX2luX2JvcmRl",
          "cnMYASABKAsyGi5nb29nbGUucHJvdG9idWYuQm9vbFZhbHVlIiwKHEJ1aWxk",
          "Wm9uZVNlbnNvckNvbXBvbmVudFJlcGwSDAoEdGFncxgBIAMoBSKgAQoVU2Nh",
          "ZmZvbGRDb21wb25lbnRSZXBsEicKAnR5GAEgASgLMhsuZ29vZ2xlLnByb3Rv",
          "YnVmLkludDMyVmFsdWUSLAoHdGltZW91dBgCIAEoCzIbLmdvb2dsZS5wcm90",
          "b2J1Zi5GbG9hdFZhbHVlEjAKC21heF90aW1lb3V0GAMgASgLMhsuZ29vZ2xl",
          "LnByb3RvYnVmLkZsb2F0VmFsdWUiSQoWQ2hhcmFjdGVyQ29tcG9uZW50UmVw",
          "bBIvCgl0cmFuc3BvcnQYASABKAsyHC5nb29nbGUucHJvdG9idWYuVUludDMy",
          "VmFsdWUiXgoWR3JhcHBsaW5nQ29tcG9uZW50UmVwbBIsCgZ0YXJnZXQYASAB",
          "KAsyHC5nb29nbGUucHJvdG9idWYuVUludDY0VmFsdWUSFgoObG9jYWxfcG9z",
          "aXRpb24YAiADKAIiRgoVQ29uc3VtZXJDb21wb25lbnRSZXBsEi0KCHByb2dy",
          "ZXNzGAEgASgLMhsuZ29vZ2xlLnByb3RvYnVmLkZsb2F0VmFsdWUiQgoRRG9v",
          "ckNvbXBvbmVudFJlcGwSLQoJaXNfb3BlbmVkGAEgASgLMhouZ29vZ2xlLnBy",
          "b3RvYnVmLkJvb2xWYWx1ZSKmAQoRRHJvcENvbXBvbmVudFJlcGwSLgoJaXRl",
          "bV90eXBlGAEgASgLMhsuZ29vZ2xlLnByb3RvYnVmLkludDMyVmFsdWUSMAoK",
          "aXRlbV9jb3VudBgCIAEoCzIcLmdvb2dsZS5wcm90b2J1Zi5VSW50MzJWYWx1",
          "ZRIvCglsb2NrX2hhc2gYAyABKAsyHC5nb29nbGUucHJvdG9idWYuU3RyaW5n",
          "VmFsdWUiRQoXRXhwZXJpZW5jZUNvbXBvbmVudFJlcGwSKgoFbGV2ZWwYASAB",
          "KAsyGy5nb29nbGUucHJvdG9idWYuSW50MzJWYWx1ZSJMChZGaXJlVG93ZXJD",
          "b21wb25lbnRSZXBsEjIKDWN1cnJlbnRfYW5nbGUYASABKAsyGy5nb29nbGUu",
          "cHJvdG9idWYuRmxvYXRWYWx1ZSJzChNIZWFsdGhDb21wb25lbnRSZXBsEisK",
          "BmhlYWx0aBgBIAEoCzIbLmdvb2dsZS5wcm90b2J1Zi5GbG9hdFZhbHVlEi8K",
          "Cm1heF9oZWFsdGgYAiABKAsyGy5nb29nbGUucHJvdG9idWYuRmxvYXRWYWx1",
          "ZSJFChJDaGlsZENvbXBvbmVudFJlcGwSLwoJcGFyZW50X2lkGAEgASgLMhwu",
          "Z29vZ2xlLnByb3RvYnVmLlVJbnQ2NFZhbHVlIpEBChtJbnRlcmFjdFNlYXJj",
          "aENvbXBvbmVudFJlcGwSNAoOY3VycmVudF90YXJnZXQYASABKAsyHC5nb29n",
          "bGUucHJvdG9idWYuVUludDY0VmFsdWUSPAoWY3VycmVudF9pbnRlcmFjdF9s",
          "YWJlbBgCIAEoCzIcLmdvb2dsZS5wcm90b2J1Zi5VSW50MzJWYWx1ZSIiChJD",
          "aGVzdENvbXBvbmVudFJlcGwSDAoEZ3JpZBgBIAMoBSK+AQoWSW52ZW50b3J5",
          "Q29tcG9uZW50UmVwbBI0Cg9hY3RpdmVfaGF0X3R5cGUYASABKAsyGy5nb29n",
          "bGUucHJvdG9idWYuSW50MzJWYWx1ZRI1ChBhY3RpdmVfaXRlbV90eXBlGAIg",
          "ASgLMhsuZ29vZ2xlLnByb3RvYnVmLkludDMyVmFsdWUSNwoSYWN0aXZlX3No",
          "aWVsZF90eXBlGAMgASgLMhsuZ29vZ2xlLnByb3RvYnVmLkludDMyVmFsdWUi",
          "SgoYS2lsbENvdW50ZXJDb21wb25lbnRSZXBsEi4KCmtpbGxfYmFkZ2UYASAB",
          "KAsyGi5nb29nbGUucHJvdG9idWYuQm9vbFZhbHVlIj8KEU5hbWVDb21wb25l",
          "bnRSZXBsEioKBG5hbWUYASABKAsyHC5nb29nbGUucHJvdG9idWYuU3RyaW5n",
          "VmFsdWUiRQoTUG9ydGFsQ29tcG9uZW50UmVwbBIuCgppc19lbmFibGVkGAEg",
          "ASgLMhouZ29vZ2xlLnByb3RvYnVmLkJvb2xWYWx1ZSKtAQoVUHJvZHVjZXJD",
          "b21wb25lbnRSZXBsEi4KCWl0ZW1fdHlwZRgBIAEoCzIbLmdvb2dsZS5wcm90",
          "b2J1Zi5JbnQzMlZhbHVlEi8KCml0ZW1fY291bnQYAiABKAsyGy5nb29nbGUu",
          "cHJvdG9idWYuSW50MzJWYWx1ZRIzCg5pdGVtX2NvdW50X21heBgDIAEoCzIb",
          "Lmdvb2dsZS5wcm90b2J1Zi5JbnQzMlZhbHVlIkEKElNjb3JlQ29tcG9uZW50",
          "UmVwbBIrCgVzY29yZRgBIAEoCzIcLmdvb2dsZS5wcm90b2J1Zi5VSW50MzJW",
          "YWx1ZSKxAQoUU21lbHRlckNvbXBvbmVudFJlcGwSLAoHdGltZW91dBgBIAEo",
          "CzIbLmdvb2dsZS5wcm90b2J1Zi5GbG9hdFZhbHVlEjgKE2N1cnJlbnRfbWF4",
          "X3RpbWVvdXQYAiABKAsyGy5nb29nbGUucHJvdG9idWYuRmxvYXRWYWx1ZRIx",
          "Cg1pc19wcm9jZXNzaW5nGAMgASgLMhouZ29vZ2xlLnByb3RvYnVmLkJvb2xW",
          "YWx1ZSJ2ChRTdGFtaW5hQ29tcG9uZW50UmVwbBIsCgdzdGFtaW5hGAEgASgL",
          "MhsuZ29vZ2xlLnByb3RvYnVmLkZsb2F0VmFsdWUSMAoLbWF4X3N0YW1pbmEY",
          "AiABKAsyGy5nb29nbGUucHJvdG9idWYuRmxvYXRWYWx1ZSKhAQoRVGVhbUNv",
          "bXBvbmVudFJlcGwSLQoHdGVhbV9pZBgBIAEoCzIcLmdvb2dsZS5wcm90b2J1",
          "Zi5VSW50NjRWYWx1ZRIvCgl0ZWFtX25hbWUYAiABKAsyHC5nb29nbGUucHJv",
          "dG9idWYuU3RyaW5nVmFsdWUSLAoIaXNfYWRtaW4YAyABKAsyGi5nb29nbGUu",
          "cHJvdG9idWYuQm9vbFZhbHVlIkwKGFRlbXBlcmF0dXJlQ29tcG9uZW50UmVw",
          "bBIwCgt0ZW1wZXJhdHVyZRgBIAEoCzIbLmdvb2dsZS5wcm90b2J1Zi5GbG9h",
          "dFZhbHVlIlkKFlRyYW5zZm9ybUNvbXBvbmVudFJlcGwSEAoIcG9zaXRpb24Y",
          "ASADKAISLQoIcm90YXRpb24YAiABKAsyGy5nb29nbGUucHJvdG9idWYuRmxv",
          "YXRWYWx1ZSJxChZUcmFuc3BvcnRDb21wb25lbnRSZXBsEi0KCHN0ZWVyaW5n",
          "GAEgASgLMhsuZ29vZ2xlLnByb3RvYnVmLkZsb2F0VmFsdWUSKAoDZ2FzGAIg",
          "ASgLMhsuZ29vZ2xlLnByb3RvYnVmLkZsb2F0VmFsdWUiRQoRVHJhcENvbXBv",
          "bmVudFJlcGwSMAoKdHJhcHBlZF9pZBgBIAEoCzIcLmdvb2dsZS5wcm90b2J1",
          "Zi5VSW50NjRWYWx1ZSJKChdWaXNpYmlsaXR5Q29tcG9uZW50UmVwbBIvCgp2",
          "aXNpYmlsaXR5GAEgASgLMhsuZ29vZ2xlLnByb3RvYnVmLkZsb2F0VmFsdWVi",
          "BnByb3RvMw=="));
    // The WrappersReflection descriptor is passed as a dependency because fields here are typed as
    // wrapper messages such as Int32Value. The property-name arrays must name real properties on
    // each listed type, in field order, for reflection-based access to line up.
    descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
        new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor, },
        new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
          new pbr::GeneratedClrTypeInfo(typeof(global::AppearanceComponentRepl), global::AppearanceComponentRepl.Parser, new[]{ "SkinIdx", "PrimaryColorIdx", "SecondaryColorIdx" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::BorderControllerComponentRepl), global::BorderControllerComponentRepl.Parser, new[]{ "IsInBorders" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::BuildZoneSensorComponentRepl), global::BuildZoneSensorComponentRepl.Parser, new[]{ "Tags" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::ScaffoldComponentRepl), global::ScaffoldComponentRepl.Parser, new[]{ "Ty", "Timeout", "MaxTimeout" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::CharacterComponentRepl), global::CharacterComponentRepl.Parser, new[]{ "Transport" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::GrapplingComponentRepl), global::GrapplingComponentRepl.Parser, new[]{ "Target", "LocalPosition" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::ConsumerComponentRepl), global::ConsumerComponentRepl.Parser, new[]{ "Progress" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::DoorComponentRepl), global::DoorComponentRepl.Parser, new[]{ "IsOpened" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::DropComponentRepl), global::DropComponentRepl.Parser, new[]{ "ItemType", "ItemCount", "LockHash" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::ExperienceComponentRepl), global::ExperienceComponentRepl.Parser, new[]{ "Level" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::FireTowerComponentRepl), global::FireTowerComponentRepl.Parser, new[]{ "CurrentAngle" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::HealthComponentRepl), global::HealthComponentRepl.Parser, new[]{ "Health", "MaxHealth" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::ChildComponentRepl), global::ChildComponentRepl.Parser, new[]{ "ParentId" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::InteractSearchComponentRepl), global::InteractSearchComponentRepl.Parser, new[]{ "CurrentTarget", "CurrentInteractLabel" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::ChestComponentRepl), global::ChestComponentRepl.Parser, new[]{ "Grid" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::InventoryComponentRepl), global::InventoryComponentRepl.Parser, new[]{ "ActiveHatType", "ActiveItemType", "ActiveShieldType" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::KillCounterComponentRepl), global::KillCounterComponentRepl.Parser, new[]{ "KillBadge" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::NameComponentRepl), global::NameComponentRepl.Parser, new[]{ "Name" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::PortalComponentRepl), global::PortalComponentRepl.Parser, new[]{ "IsEnabled" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::ProducerComponentRepl), global::ProducerComponentRepl.Parser, new[]{ "ItemType", "ItemCount", "ItemCountMax" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::ScoreComponentRepl), global::ScoreComponentRepl.Parser, new[]{ "Score" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::SmelterComponentRepl), global::SmelterComponentRepl.Parser, new[]{ "Timeout", "CurrentMaxTimeout", "IsProcessing" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::StaminaComponentRepl), global::StaminaComponentRepl.Parser, new[]{ "Stamina", "MaxStamina" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TeamComponentRepl), global::TeamComponentRepl.Parser, new[]{ "TeamId", "TeamName", "IsAdmin" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TemperatureComponentRepl), global::TemperatureComponentRepl.Parser, new[]{ "Temperature" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TransformComponentRepl), global::TransformComponentRepl.Parser, new[]{ "Position", "Rotation" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TransportComponentRepl), global::TransportComponentRepl.Parser, new[]{ "Steering", "Gas" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::TrapComponentRepl), global::TrapComponentRepl.Parser, new[]{ "TrappedId" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::VisibilityComponentRepl), global::VisibilityComponentRepl.Parser, new[]{ "Visibility" }, null, null, null)
        }));
  }
  #endregion

}
#endregion
#region Messages
/// <summary>
/// The debugger shows an instance through ToString, which gives the JSON diagnostic form instead of
/// the type name.
/// </summary>
[global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
public sealed class AppearanceComponentRepl : pb::IMessage<AppearanceComponentRepl> {
  /// <summary>
  /// The factory lambda creates a fresh empty instance for each parse, and MergeFrom then fills it
  /// from the input.
  /// </summary>
  private static readonly pb::MessageParser<AppearanceComponentRepl> _parser = new pb::MessageParser<AppearanceComponentRepl>(() => new AppearanceComponentRepl());
  /// <summary>
  /// Stays null until a field with an unrecognised tag is read or merged in. Every method that
  /// touches it checks for null first.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::MessageParser<AppearanceComponentRepl> Parser { get { return _parser; } }

  /// <summary>
  /// Index 0 matches this type's position as the first entry in the GeneratedReflection type list.
  /// Reordering that list without updating this index would attach the wrong descriptor.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    get { return global::GeneratedReflection.Descriptor.MessageTypes[0]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public AppearanceComponentRepl() {
  }

  /// <summary>
  /// Makes a deep copy: each non-null wrapper is cloned rather than shared, so changing the copy's
  /// wrappers leaves the source untouched. A null field stays null.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public AppearanceComponentRepl(AppearanceComponentRepl other) : this() {
    skinIdx_ = other.skinIdx_ != null ? other.skinIdx_.Clone() : null;
    primaryColorIdx_ = other.primaryColorIdx_ != null ? other.primaryColorIdx_.Clone() : null;
    secondaryColorIdx_ = other.secondaryColorIdx_ != null ? other.secondaryColorIdx_.Clone() : null;
    // Unknown fields are cloned too, so a copied message still writes out any data the parser did
    // not recognise.
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public AppearanceComponentRepl Clone() {
    return new AppearanceComponentRepl(this);
  }

  /// <summary>Field number for the "skin_idx" field.</summary>
  public const int SkinIdxFieldNumber = 1;
  /// <summary>
  /// Null means the field is absent. It is skipped by WriteTo and CalculateSize and counts as
  /// unequal to a wrapper holding 0.
  /// </summary>
  private global::Google.Protobuf.WellKnownTypes.Int32Value skinIdx_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Google.Protobuf.WellKnownTypes.Int32Value SkinIdx {
    get { return skinIdx_; }
    // Stores the reference as given, with no copy, so later changes to the passed wrapper show
    // through this message. Assigning null clears the field.
    set {
      skinIdx_ = value;
    }
  }

  /// <summary>Field number for the "primary_color_idx" field.</summary>
  public const int PrimaryColorIdxFieldNumber = 2;
  private global::Google.Protobuf.WellKnownTypes.Int32Value primaryColorIdx_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Google.Protobuf.WellKnownTypes.Int32Value PrimaryColorIdx {
    get { return primaryColorIdx_; }
    set {
      primaryColorIdx_ = value;
    }
  }

  /// <summary>Field number for the "secondary_color_idx" field.</summary>
  public const int SecondaryColorIdxFieldNumber = 3;
  private global::Google.Protobuf.WellKnownTypes.Int32Value secondaryColorIdx_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Google.Protobuf.WellKnownTypes.Int32Value SecondaryColorIdx {
    get { return secondaryColorIdx_; }
    set {
      secondaryColorIdx_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override bool Equals(object other) {
    // A non-AppearanceComponentRepl argument becomes null through the as-cast, and the typed
    // overload then returns false.
    return Equals(other as AppearanceComponentRepl);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Equals(AppearanceComponentRepl other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // object.Equals treats two nulls as equal and otherwise uses the wrapper's value comparison.
    // So an absent field and a field set to 0 compare as different.
    if (!object.Equals(SkinIdx, other.SkinIdx)) return false;
    if (!object.Equals(PrimaryColorIdx, other.PrimaryColorIdx)) return false;
    if (!object.Equals(SecondaryColorIdx, other.SecondaryColorIdx)) return false;
    // Unknown fields take part in equality, so two messages with identical known fields but
    // different unrecognised data are not equal.
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override int GetHashCode() {
    // Starts from 1 and XORs in the hash of each present field. Absent fields add nothing, which
    // keeps the hash consistent with Equals for null fields.
    int hash = 1;
    if (skinIdx_ != null) hash ^= SkinIdx.GetHashCode();
    if (primaryColorIdx_ != null) hash ^= PrimaryColorIdx.GetHashCode();
    if (secondaryColorIdx_ != null) hash ^= SecondaryColorIdx.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  /// <summary>
  /// Writes the fields in field-number order, each as a one-byte tag followed by a length-prefixed
  /// sub-message. Null fields are skipped entirely.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void WriteTo(pb::CodedOutputStream output) {
    if (skinIdx_ != null) {
      // Tag 10 is field 1 with wire type 2, length-delimited: (1 << 3) | 2 = 10. Likewise 18 = (2
      // << 3) | 2 and 26 = (3 << 3) | 2 below.
      output.WriteRawTag(10);
      output.WriteMessage(SkinIdx);
    }
    if (primaryColorIdx_ != null) {
      output.WriteRawTag(18);
      output.WriteMessage(PrimaryColorIdx);
    }
    if (secondaryColorIdx_ != null) {
      output.WriteRawTag(26);
      output.WriteMessage(SecondaryColorIdx);
    }
    // Unknown fields go out after the known ones, so data this type cannot interpret survives a
    // read-and-write round trip.
    if (_unknownFields != null) {
      _unknownFields.WriteTo(output);
    }
  }

  /// <summary>
  /// Must agree byte for byte with WriteTo. Each present field costs one tag byte plus
  /// ComputeMessageSize, which includes the length prefix. For example, SkinIdx holding 5 has an
  /// inner size of 2 (tag plus one varint byte), so ComputeMessageSize is 3 and the field adds 4. A
  /// wrapper holding 0 has an empty body and adds 2.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int CalculateSize() {
    int size = 0;
    if (skinIdx_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(SkinIdx);
    }
    if (primaryColorIdx_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(PrimaryColorIdx);
    }
    if (secondaryColorIdx_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(SecondaryColorIdx);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  /// <summary>
  /// Merges field by field instead of replacing. A present field in other is merged into this
  /// message's wrapper, which is created first if missing, and absent fields in other leave this
  /// one unchanged. A null argument is ignored.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(AppearanceComponentRepl other) {
    if (other == null) {
      return;
    }
    if (other.skinIdx_ != null) {
      if (skinIdx_ == null) {
        skinIdx_ = new global::Google.Protobuf.WellKnownTypes.Int32Value();
      }
      // Int32Value.MergeFrom copies only a non-zero value. So merging a wrapper holding 0 onto one
      // holding 7 keeps 7, although the field is still created if it was null.
      SkinIdx.MergeFrom(other.SkinIdx);
    }
    if (other.primaryColorIdx_ != null) {
      if (primaryColorIdx_ == null) {
        primaryColorIdx_ = new global::Google.Protobuf.WellKnownTypes.Int32Value();
      }
      PrimaryColorIdx.MergeFrom(other.PrimaryColorIdx);
    }
    if (other.secondaryColorIdx_ != null) {
      if (secondaryColorIdx_ == null) {
        secondaryColorIdx_ = new global::Google.Protobuf.WellKnownTypes.Int32Value();
      }
      SecondaryColorIdx.MergeFrom(other.SecondaryColorIdx);
    }
    // Combines both unknown sets, so unrecognised data from either message is kept.
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  /// <summary>
  /// Reads tags until ReadTag returns 0 at the end of input, dispatching on the full tag value. A
  /// repeated occurrence of a field merges into the existing wrapper instead of replacing it.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
        default:
          // Any unrecognised tag, including a known field number sent with an unexpected wire
          // type, is stored in the unknown set rather than dropped.
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
          break;
        // The wrapper is created on first sight so that ReadMessage has an instance to fill. A
        // zero-length body still leaves the field present with value 0.
        case 10: {
          if (skinIdx_ == null) {
            skinIdx_ = new global::Google.Protobuf.WellKnownTypes.Int32Value();
          }
          input.ReadMessage(skinIdx_);
          break;
        }
        case 18: {
          if (primaryColorIdx_ == null) {
            primaryColorIdx_ = new global::Google.Protobuf.WellKnownTypes.Int32Value();
          }
          input.ReadMessage(primaryColorIdx_);
          break;
        }
        case 26: {
          if (secondaryColorIdx_ == null) {
            secondaryColorIdx_ = new global::Google.Protobuf.WellKnownTypes.Int32Value();
          }
          input.ReadMessage(secondaryColorIdx_);
          break;
        }
      }
    }
  }

}
#endregion Messages
#endregion Designer generated code
