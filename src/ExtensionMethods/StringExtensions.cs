/*
 * Lets any string call TK5Cryptography.EncodeString as an extension method.
 */
using CORE.Encryption;

namespace CORE.ExtensionMethods
{
    public static class StringExtensions
    {
        public static string EncodeString(this string text)
        {
            return TK5Cryptography.EncodeString(text);
        }
    }
}
