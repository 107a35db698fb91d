#region

using System;
using System.Text;

#endregion

namespace CORE.Encryption
{
    /// <summary>
    /// A reversible encoding of text, used for stored passwords and record keys. The encoded form
    /// always holds more than three '!' (that is how Login tells an encoded password from a plain
    /// one) and is safe in a URL path.
    /// </summary>
    public static class TK5Cryptography
    {
        private const string Marker = "!!!!";

        public static string EncodeString(string text)
        {
            var encoded = Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? string.Empty))
                .TrimEnd('=').Replace('+', '-').Replace('/', '_');
            return Marker + encoded;
        }

        public static string DecodeString(string encoded)
        {
            var base64 = encoded.Replace("!", "").Replace('-', '+').Replace('_', '/');
            base64 = base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '=');
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
        }
    }
}
