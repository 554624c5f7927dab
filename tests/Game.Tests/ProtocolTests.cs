using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using FloatValue = Google.Protobuf.WellKnownTypes.FloatValue;
using ServerDefinitions;
using Xunit;

namespace Game.Tests
{
    public class ProtocolTests
    {
        private readonly MessageCodec _codec = new MessageCodec();

        private byte[] Encode(MessageType type, IMessage message)
        {
            var stream = new MemoryStream();
            return _codec.Encode(type, message, stream, new CodedOutputStream(stream));
        }

        private void AssertRoundTrip(MessageType type, IMessage message)
        {
            var frame = Encode(type, message);
            Assert.Equal((byte)type, frame[0]);
            var decoded = _codec.Decode(frame);
            Assert.Equal(type, decoded.MessageType);
            Assert.Equal(message, decoded.Content);
            var buffer = new byte[] { 9, 9 }.Concat(frame).Concat(new byte[] { 9 }).ToArray();
            Assert.Equal(message, _codec.Decode(buffer, 2, frame.Length).Content);
        }

        [Fact]
        public void ClientAndServerFramesRoundTripThroughTheCodec()
        {
            AssertRoundTrip(MessageType.InputBuildRequest, new InputBuildRequest { BuildType = 16, TestPass = true, X = 1.5f, Y = -2f });
            var health = new HealthComponentRepl { Health = new FloatValue { Value = 40f }, MaxHealth = new FloatValue { Value = 100f } };
            var add = new ReplicateAdd { Id = 42, Type = 3 };
            add.Messages.Add(new ReplicateAdd.Types.Message { Msg = ByteString.CopyFrom(Encode(MessageType.HealthComponentRepl, health)) });
            AssertRoundTrip(MessageType.ReplicateAdd, add);
            Assert.Equal(health, _codec.Decode(add.Messages[0].Msg.ToByteArray()).Content);
        }

        [Fact]
        public void AnUnknownTypeCodeDecodesToNull()
        {
            Assert.Null(_codec.Decode(new byte[] { 255, 8, 1 }));
            Assert.Null(_codec.Decode(new byte[] { 0, 169, 8, 1 }, 1, 3));
        }

        public static TheoryData<string, string> EmbeddedMessages()
        {
            var data = new TheoryData<string, string>();
            foreach (var file in new[] { MainReflection.Descriptor, GeneratedReflection.Descriptor })
            {
                foreach (var message in file.MessageTypes)
                {
                    data.Add(file.Name, message.Name);
                }
            }
            return data;
        }

        [Theory]
        [MemberData(nameof(EmbeddedMessages))]
        public void TheEmbeddedDescriptorReadsWhatTheClassWrites(string file, string name)
        {
            var embedded = (file == MainReflection.Descriptor.Name ? MainReflection.Descriptor : GeneratedReflection.Descriptor)
                .FindTypeByName<MessageDescriptor>(name);
            var own = (MessageDescriptor)embedded.ClrType.GetProperty("Descriptor").GetValue(null);
            Assert.Equal(Shape(embedded), Shape(own));
            var message = Sample(own);
            var bytes = message.ToByteString();
            AssertWire(embedded, bytes);
            Assert.Equal(message, embedded.Parser.ParseFrom(bytes));
        }

        private static string Shape(MessageDescriptor d)
        {
            return d.FullName + "{" + string.Join(";", d.Fields.InFieldNumberOrder().Select(f => $"{f.FieldNumber} {f.Name} {f.FieldType} {f.IsRepeated} "
                + (f.FieldType == FieldType.Message ? f.MessageType.FullName : f.FieldType == FieldType.Enum ? f.EnumType.FullName : "")))
                + string.Concat(d.EnumTypes.Select(e => e.FullName + string.Concat(e.Values.Select(v => $" {v.Name}={v.Number}"))))
                + string.Concat(d.NestedTypes.Select(Shape)) + "}";
        }

        private static IMessage Sample(MessageDescriptor descriptor)
        {
            var message = (IMessage)Activator.CreateInstance(descriptor.ClrType);
            foreach (var field in descriptor.Fields.InFieldNumberOrder())
            {
                if (field.IsRepeated)
                {
                    ((IList)field.Accessor.GetValue(message)).Add(Sample(field));
                }
                else
                {
                    field.Accessor.SetValue(message, Sample(field));
                }
            }
            return message;
        }

        private static object Sample(FieldDescriptor field)
        {
            switch (field.FieldType)
            {
                case FieldType.Message: return Sample(field.MessageType);
                case FieldType.Enum: return Enum.ToObject(field.EnumType.ClrType, field.EnumType.Values.Last().Number);
                case FieldType.String: return "s";
                case FieldType.Bytes: return ByteString.CopyFromUtf8("b");
                case FieldType.Bool: return true;
                case FieldType.Float: return 1.5f;
                case FieldType.Double: return 2.5;
                case FieldType.UInt32: case FieldType.Fixed32: return 7u;
                case FieldType.Int64: case FieldType.SInt64: case FieldType.SFixed64: return -7L;
                case FieldType.UInt64: case FieldType.Fixed64: return 7ul;
                default: return -7;
            }
        }

        private static void AssertWire(MessageDescriptor embedded, ByteString bytes)
        {
            var input = bytes.CreateCodedInput();
            var seen = new List<int>();
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                var field = embedded.FindFieldByNumber(WireFormat.GetTagFieldNumber(tag));
                Assert.NotNull(field);
                Assert.Equal(WireTypeOf(field), WireFormat.GetTagWireType(tag));
                seen.Add(field.FieldNumber);
                if (field.FieldType == FieldType.Message)
                {
                    AssertWire(field.MessageType, input.ReadBytes());
                }
                else
                {
                    input.SkipLastField();
                }
            }
            Assert.Equal(embedded.Fields.InFieldNumberOrder().Select(f => f.FieldNumber), seen);
        }

        private static WireFormat.WireType WireTypeOf(FieldDescriptor field)
        {
            if (field.IsRepeated && field.IsPacked)
            {
                return WireFormat.WireType.LengthDelimited;
            }
            switch (field.FieldType)
            {
                case FieldType.String: case FieldType.Bytes: case FieldType.Message: return WireFormat.WireType.LengthDelimited;
                case FieldType.Float: case FieldType.Fixed32: case FieldType.SFixed32: return WireFormat.WireType.Fixed32;
                case FieldType.Double: case FieldType.Fixed64: case FieldType.SFixed64: return WireFormat.WireType.Fixed64;
                default: return WireFormat.WireType.Varint;
            }
        }
    }
}
