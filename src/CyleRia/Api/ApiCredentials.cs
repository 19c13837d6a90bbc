/*
 * Stores the account's tokens, keys and passwords as a Loadable object read from and written to
 * one file in the data directory. Each setter-style method encrypts its value into the matching
 * Encrypted property, and each getter decrypts it into a SecureString. Because the key comes from
 * the machine and user names, stored values only decrypt for the same machine and user.
 */
using System;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using Utilizr;
using Utilizr.Conversion;
using Utilizr.Info;

namespace CyleRia.Api
{
    /// <summary>
    /// Tokens and secrets of the signed-in account, saved to credentials.jdat. Each secret is kept
    /// AES-encrypted with a key made from the machine and user names; an empty value is stored as
    /// null.
    /// </summary>
    public class ApiCredentials : Loadable<ApiCredentials>
    {
        public ApiCredentials()
        {

        }

        public string Id { get; set; }
        public string PasswordSecure { get; set; }
        public string EncryptedToken { get; set; }
        public string EncryptedSSOToken { get; set; }
        public int SSOExpiryTimestamp { get; set; }
        public string SSOQueryParam { get; set; }
        public string EncryptedPushToken { get; set; }
        public int PushTokenExpiryTimestamp { get; set; }
        public string PushChannel { get; set; }
        public string EncryptedAntivirusLicenceKey { get; set; }
        public string EncryptedVpnPassword { get; set; }

        public void Pwd(string value) { PasswordSecure = Encrypt(value); }
        public void Token(string value) { EncryptedToken = Encrypt(value); }
        public SecureString Token() { return Decrypt(EncryptedToken); }
        public void SSOToken(string value) { EncryptedSSOToken = Encrypt(value); }
        public SecureString SSOToken() { return Decrypt(EncryptedSSOToken); }
        public void PushToken(string value) { EncryptedPushToken = Encrypt(value); }
        public SecureString PushToken() { return Decrypt(EncryptedPushToken); }
        public void AntivirusLicenceKey(string value) { EncryptedAntivirusLicenceKey = Encrypt(value); }
        public void VpnPassword(string value) { EncryptedVpnPassword = Encrypt(value); }

        /// <summary>
        /// SHA-256 gives 32 bytes, so Aes uses a 256-bit key; it is recomputed on every call.
        /// </summary>
        private static byte[] Key
        {
            get { return SHA256.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName)); }
        }

        /// <summary>
        /// Null and empty input both store null, which Decrypt later turns into an empty
        /// SecureString.
        /// </summary>
        private static string Encrypt(string value)
        {
            if (string.IsNullOrEmpty(value))
                return null;
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                byte[] iv = aes.IV;
                // Output is the 16-byte random IV followed by the CBC ciphertext, padded to
                // 16-byte blocks. For example, a 5-byte value gives 16 bytes of ciphertext, 32
                // bytes in all, and 44 Base64 characters.
                return Convert.ToBase64String(iv.Concat(aes.EncryptCbc(Encoding.UTF8.GetBytes(value), iv)).ToArray());
            }
        }

        private static SecureString Decrypt(string value)
        {
            if (string.IsNullOrEmpty(value))
                return string.Empty.ToSecureString();
            byte[] data = Convert.FromBase64String(value);
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                // The first 16 bytes are read back as the IV and the rest as ciphertext, the
                // layout that Encrypt writes.
                return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16))).ToSecureString();
            }
        }

        /// <summary>
        /// Both steps pass the file text through unchanged.
        /// </summary>
        protected override string CustomDesializeStep(string source)
        {
            return source;
        }

        protected override string CustomSerializeStep(string source)
        {
            return source;
        }

        protected override string getLoadPath()
        {
            return System.IO.Path.Combine(AppInfo.DataDirectory, "credentials.jdat");
        }
    }
}
