// Stand-in for the Windows DPAPI memory protection (CryptProtectMemory, behind
// System.Security.Cryptography.ProtectedMemory), which Mono on Linux does not have: there the
// framework class throws PlatformNotSupportedException. This copy is compiled into
// slimLAUNCH.Passwords, where it wins over the framework type (warning CS0436), so the
// code calling ProtectedMemory stays as it is. It encrypts the buffer in place, in blocks of
// 16 bytes, with AES under a random key made once per process; the scope is not used.
using System;

namespace System.Security.Cryptography
{
    internal static class ProtectedMemory
    {
        private static readonly byte[] mg_key = NewKey();

        public static void Protect(byte[] userData, MemoryProtectionScope scope)
        {
            Transform(userData, true);
        }

        public static void Unprotect(byte[] encryptedData, MemoryProtectionScope scope)
        {
            Transform(encryptedData, false);
        }

        private static byte[] NewKey()
        {
            byte[] key = new byte[32];
            RandomNumberGenerator.Create().GetBytes(key);
            return key;
        }

        private static void Transform(byte[] data, bool encrypt)
        {
            if (data == null)
                throw new ArgumentNullException(encrypt ? "userData" : "encryptedData");
            if (data.Length % 16 != 0)
                throw new CryptographicException("The length of the data must be a multiple of 16 bytes.");

            using (RijndaelManaged aes = new RijndaelManaged())
            {
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.None;
                using (ICryptoTransform transform = encrypt ? aes.CreateEncryptor(mg_key, null) : aes.CreateDecryptor(mg_key, null))
                {
                    byte[] result = transform.TransformFinalBlock(data, 0, data.Length);
                    Buffer.BlockCopy(result, 0, data, 0, result.Length);
                }
            }
        }
    }
}
