/*
 * Produces an uppercase hex MD5 digest of a string's UTF-8 bytes, and decodes the server list's
 * Base64 host and IP fields. Both decode methods share one private decoder.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Game.Helpers
{
    public static class CryptoHelper
    {
        public static string CreateMD5(string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
                // Each hash byte becomes two characters, so the 16 MD5 bytes give a 32-character
                // string; X2 pads small bytes with a zero, so 0x0A becomes "0A".
                StringBuilder builder = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash)
                {
                    builder.Append(b.ToString("X2"));
                }
                return builder.ToString();
            }
        }

        // The server list carries its addresses encoded: Base64 of the UTF-8 text.
        public static string DecryptHost(string encoded)
        {
            return Decode(encoded);
        }

        public static string DecryptIP(string encoded)
        {
            return Decode(encoded);
        }

        private static string Decode(string encoded)
        {
            // Null or empty input is returned unchanged; text that is not valid Base64 makes
            // Convert throw a FormatException.
            return string.IsNullOrEmpty(encoded) ? encoded : Encoding.UTF8.GetString(Convert.FromBase64String(encoded));
        }
    }
}
