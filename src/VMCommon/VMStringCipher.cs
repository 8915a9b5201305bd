using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace VMCommon
{
    /// <summary>
    /// AES with keys derived from the given key; the text goes out as Base64 of a random IV, the
    /// cipher text and an HMAC over both, so a wrong key or damaged text makes Decrypt throw.
    /// </summary>
    public static class VMStringCipher
    {
        public static string Encrypt(string text, string key)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = DeriveKey(key, "aes");
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(text);
                byte[] cipher = aes.IV.Concat(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length)).ToArray();
                return Convert.ToBase64String(cipher.Concat(Sign(cipher, key)).ToArray());
            }
        }

        public static string Decrypt(string text, string key)
        {
            byte[] data = Convert.FromBase64String(text);
            byte[] cipher = data.Take(data.Length - 32).ToArray();
            if (cipher.Length < 32 || !Sign(cipher, key).SequenceEqual(data.Skip(cipher.Length)))
                throw new CryptographicException("The text was not encrypted with this key.");
            using (Aes aes = Aes.Create())
            {
                aes.Key = DeriveKey(key, "aes");
                aes.IV = cipher.Take(16).ToArray();
                byte[] plain = aes.CreateDecryptor().TransformFinalBlock(cipher, 16, cipher.Length - 16);
                return Encoding.UTF8.GetString(plain);
            }
        }

        static byte[] DeriveKey(string key, string purpose)
        {
            using (SHA256 sha = SHA256.Create())
                return sha.ComputeHash(Encoding.UTF8.GetBytes(purpose + ":" + key));
        }

        static byte[] Sign(byte[] cipher, string key)
        {
            using (HMACSHA256 hmac = new HMACSHA256(DeriveKey(key, "mac")))
                return hmac.ComputeHash(cipher);
        }
    }
}
