/*
 * Derives short hash strings from a request using the MD5 helper. GenerateResponse hashes the
 * request joined to itself, and GenerateSpawnCode returns three parts separated by "::", the last
 * being a lowercased MD5 of the first two parts plus the request.
 */
using Game.Helpers;

namespace Crypto
{
    public class NortenoCryptoPlugin
    {
        public static string GenerateResponse(string request)
        {
            return CryptoHelper.CreateMD5(request + request);
        }

        public static string GenerateSpawnCode(string request, string userId, string nickname)
        {
            string result = "hash";
            string x = "hash";
            // The hash input is both fixed parts followed by the request, so the third part
            // changes only with the request.
            string x2 = CryptoHelper.CreateMD5(x + result + request).ToLower();
            return result + "::" + x + "::" + x2;
        }
    }
}
