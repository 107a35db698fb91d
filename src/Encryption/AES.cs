#region

using System;
using System.Security.Cryptography;
using System.Text;

#endregion

namespace CORE.Encryption
{
    /// <summary>
    /// AES (CBC, PKCS7) over text. Cipher text and IVs travel as Base64. A key given as bytes is
    /// used as it is (16, 24 or 32 bytes); a key given as text is hashed with SHA-256 into 32 bytes.
    /// </summary>
    public static class AES
    {
        public static string CreateStringIV()
        {
            return Convert.ToBase64String(RandomNumberGenerator.GetBytes(16));
        }

        public static string EncryptToString(string text, object key, string iv)
        {
            using (var aes = Create(key, iv))
            {
                var bytes = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(aes.EncryptCbc(bytes, aes.IV));
            }
        }

        public static T DecryptToType<T>(object cipherText, object key, object iv)
        {
            using (var aes = Create(key, iv.ToString()))
            {
                var bytes = aes.DecryptCbc(Convert.FromBase64String(cipherText.ToString()), aes.IV);
                return (T)Convert.ChangeType(Encoding.UTF8.GetString(bytes), typeof(T));
            }
        }

        private static Aes Create(object key, string iv)
        {
            var aes = Aes.Create();
            aes.Key = key as byte[] ?? SHA256.HashData(Encoding.UTF8.GetBytes(key.ToString()));
            aes.IV = Convert.FromBase64String(iv);
            return aes;
        }
    }
}
