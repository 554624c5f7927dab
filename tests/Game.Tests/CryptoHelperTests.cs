using Crypto;
using Game.Helpers;
using Xunit;

namespace Game.Tests
{
    public class CryptoHelperTests
    {
        [Fact]
        public void ChallengeResponseIsTheUpperCaseMd5OfTheDoubledRequest()
        {
            Assert.Equal("4124BC0A9335C27F086F24BA207A4912", NortenoCryptoPlugin.GenerateResponse("a"));
        }

        [Fact]
        public void ServerAddressesDecodeFromTheServerList()
        {
            Assert.Equal("127.0.0.1", CryptoHelper.DecryptIP("MTI3LjAuMC4x"));
            Assert.Equal("localhost", CryptoHelper.DecryptHost("bG9jYWxob3N0"));
            Assert.Equal("", CryptoHelper.DecryptIP(""));
        }
    }
}
