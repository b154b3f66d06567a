using System.Security.Cryptography;
using System.Text;

// Kept in the DataLayer assembly under the services' namespace: the services compare passwords
// with Decrypt, and the repositories that make accounts store them with Encrypt.
namespace BusinessLayer.Services.AuthServices
{
    public static class PasswordConfigurations
    {
        private static byte[] _key = Array.Empty<byte>();

        /// <summary>
        /// Set once at start from the Encryption:Key setting.
        /// </summary>
        public static void Configure(string secret)
        {
            _key = SHA256.HashData(Encoding.UTF8.GetBytes(secret));
        }

        public static string Encrypt(string plainText)
        {
            using var aes = Aes.Create();
            aes.Key = _key;
            byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), aes.IV);
            return Convert.ToBase64String(aes.IV.Concat(cipher).ToArray());
        }

        public static string Decrypt(string cipherText)
        {
            byte[] data = Convert.FromBase64String(cipherText);
            using var aes = Aes.Create();
            aes.Key = _key;
            return Encoding.UTF8.GetString(aes.DecryptCbc(data[16..], data[..16]));
        }
    }
}
