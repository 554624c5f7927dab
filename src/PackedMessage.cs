/*
 * PackedMessage carries a repeated list of unsigned 32-bit values (field 1) and one byte string
 * (field 2), and it converts between that object form and the protobuf wire format. WriteTo and
 * CalculateSize must agree byte for byte: each skips an empty Message, and each includes any
 * retained unknown fields. Parsing goes through Parser, which creates an empty instance and then
 * calls MergeFrom(CodedInputStream). That method reads tags until the end of input and keeps any
 * fields it does not recognise, so they survive a round trip.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;

  #region Messages
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public sealed partial class PackedMessage : pb::IMessage<PackedMessage> {
    /// <summary>
    /// The factory supplies a fresh empty instance for every parse, and the parser then fills it by
    /// merging.
    /// </summary>
    private static readonly pb::MessageParser<PackedMessage> _parser = new pb::MessageParser<PackedMessage>(() => new PackedMessage());
    /// <summary>
    /// Stays null until an unrecognised field is read or merged. The null checks further down treat
    /// null as "no unknown fields".
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<PackedMessage> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 0 relies on PackedMessage being the first message both in MainReflection's
      // descriptor bytes and in its type-info list.
      get { return global::MainReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public PackedMessage() {
      // If no other part of this partial class implements OnConstruction, the compiler removes
      // this call.
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public PackedMessage(PackedMessage other) : this() {
      // Cloning the repeated field gives the copy its own list, so later changes to one instance's
      // Sizes do not show up in the other.
      sizes_ = other.sizes_.Clone();
      // ByteString is immutable, so sharing the same instance between the two messages is enough.
      message_ = other.message_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public PackedMessage Clone() {
      return new PackedMessage(this);
    }

    /// <summary>Field number for the "sizes" field.</summary>
    public const int SizesFieldNumber = 1;
    /// <summary>
    /// Tag 10 is field 1 combined with wire type 2, computed as (1 &lt;&lt; 3) | 2. Values are
    /// therefore written packed, as one length-prefixed run of varints.
    /// </summary>
    private static readonly pb::FieldCodec<uint> _repeated_sizes_codec
        = pb::FieldCodec.ForUInt32(10);
    /// <summary>
    /// Read-only, so Sizes is always a non-null list. Callers change its contents rather than
    /// replacing it.
    /// </summary>
    private readonly pbc::RepeatedField<uint> sizes_ = new pbc::RepeatedField<uint>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<uint> Sizes {
      get { return sizes_; }
    }

    /// <summary>Field number for the "message" field.</summary>
    public const int MessageFieldNumber = 2;
    private pb::ByteString message_ = pb::ByteString.Empty;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pb::ByteString Message {
      get { return message_; }
      set {
        // Assigning null throws ArgumentNullException, so Message is never null. An "unset"
        // message is ByteString.Empty instead.
        message_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as PackedMessage);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(PackedMessage other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // RepeatedField equality compares the elements in order, so [1,2] and [2,1] count as
      // different.
      if(!sizes_.Equals(other.sizes_)) return false;
      // ByteString overloads !=, so this compares the byte contents rather than the references.
      if (Message != other.Message) return false;
      // The static object.Equals returns true when both sides are null, so two messages without
      // unknown fields still compare equal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      hash ^= sizes_.GetHashCode();
      // An empty Message adds nothing to the hash. This matches WriteTo, where an empty Message is
      // not serialized at all.
      if (Message.Length != 0) hash ^= Message.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      // Writes nothing when Sizes is empty. Otherwise it writes tag 10 followed by the packed
      // values.
      sizes_.WriteTo(output, _repeated_sizes_codec);
      if (Message.Length != 0) {
        // 18 is (2 << 3) | 2: field 2, length-delimited.
        output.WriteRawTag(18);
        output.WriteBytes(Message);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      size += sizes_.CalculateSize(_repeated_sizes_codec);
      if (Message.Length != 0) {
        // One byte for tag 18, plus the length prefix, plus the data. For a 3-byte Message that is
        // 1 + 1 + 3 = 5.
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(Message);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(PackedMessage other) {
      if (other == null) {
        return;
      }
      // Repeated fields concatenate when merged. Merging other = [1,2] into this = [3] leaves
      // [3,1,2].
      sizes_.Add(other.sizes_);
      // A non-empty Message in other replaces this one. An empty one leaves the current value
      // unchanged.
      if (other.Message.Length != 0) {
        Message = other.Message;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Fields that are not recognised are kept in _unknownFields and written back out by
            // WriteTo.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10:
          // Tag 8 is field 1 as a single unpacked varint, computed as (1 << 3) | 0. AddEntriesFrom
          // accepts both the packed and unpacked forms, so input from either kind of writer is
          // read correctly.
          case 8: {
            sizes_.AddEntriesFrom(input, _repeated_sizes_codec);
            break;
          }
          case 18: {
            // If a field 2 appears more than once, the last occurrence wins.
            Message = input.ReadBytes();
            break;
          }
        }
      }
    }

  }

  #endregion

#endregion Designer generated code
