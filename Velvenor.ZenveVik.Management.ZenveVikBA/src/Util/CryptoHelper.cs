using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace Velvenor.ZenveVik.Management.ZenveVikBA.Util
{
    /// <summary>
    /// Encrypts the passwords of the setup configuration file with the data protection of the local
    /// computer, so any account on it (also the one a silent setup runs as) can decrypt them.
    /// </summary>
    public static class CryptoHelper
    {
        /// <summary>
        /// Returns the encrypted text (Base64) of the given string.
        /// </summary>
        public static SecureString EncryptSecureString(SecureString input)
        {
            byte[] encrypted = ProtectedData.Protect(Encoding.Unicode.GetBytes(ConvertSecureStringToString(input)), null, DataProtectionScope.LocalMachine);
            return ToSecureString(Convert.ToBase64String(encrypted));
        }

        /// <summary>
        /// Decrypts a text made by EncryptSecureString.
        /// </summary>
        public static SecureString DecryptString(string encrypted)
        {
            byte[] decrypted = ProtectedData.Unprotect(Convert.FromBase64String(encrypted), null, DataProtectionScope.LocalMachine);
            return ToSecureString(Encoding.Unicode.GetString(decrypted));
        }

        public static string ConvertSecureStringToString(SecureString secureString)
        {
            IntPtr pointer = Marshal.SecureStringToGlobalAllocUnicode(secureString);
            try
            {
                return Marshal.PtrToStringUni(pointer);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(pointer);
            }
        }

        private static SecureString ToSecureString(string value)
        {
            var secureString = new SecureString();
            foreach (char c in value)
            {
                secureString.AppendChar(c);
            }
            secureString.MakeReadOnly();
            return secureString;
        }
    }
}
