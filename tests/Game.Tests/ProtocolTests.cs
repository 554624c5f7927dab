/*
 * MessageCodec.Decode returns null for an unknown type code, both for a whole array and through
 * its three-argument overload.
 */
using ServerDefinitions;
using Xunit;

namespace Game.Tests
{
    public class ProtocolTests
    {
        private readonly MessageCodec _codec = new MessageCodec();

        [Fact]
        public void AnUnknownTypeCodeDecodesToNull()
        {
            Assert.Null(_codec.Decode(new byte[] { 255, 8, 1 }));
            Assert.Null(_codec.Decode(new byte[] { 0, 169, 8, 1 }, 1, 3));
        }
    }
}
