/*
 * Decrypts Base64 text with Rijndael, using a key and IV derived from the password and salt given
 * to the constructor. The public instance method passes the stored secrets to a static overload,
 * which derives the key material and hands the raw bytes to a second overload. That second
 * overload runs the cipher and returns the plaintext bytes, which are read back as UTF-8.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Velvenor.ZenveVik.Licensing.Common
{
  public class DecryptionStrategie : IDecryptionStrategie
  {
    private readonly string password;

    private readonly string salt;

    public DecryptionStrategie(string password, string salt)
    {
      this.password = password;
      this.salt = salt;
    }

    public string DecryptString(string cipherText)
    {
      return DecryptString(cipherText, this.password, this.salt);
    }

    private static string DecryptString(string cipherText, string password, string salt)
    {
      var cipherData = Convert.FromBase64String(cipherText);
      var saltBytes = Encoding.UTF8.GetBytes(salt);
      var pw = new PasswordDeriveBytes(password, saltBytes);
      // Both values come from the same PasswordDeriveBytes instance, so the call order matters:
      // the first 32 bytes become the 256-bit key and the next 16 bytes become the IV, and
      // swapping the calls would give different values.
      var decBytes = DecryptString(cipherData, pw.GetBytes(32), pw.GetBytes(16));
      return Encoding.UTF8.GetString(decBytes);
    }

    private static byte[] DecryptString(byte[] cipherData, byte[] key, byte[] iv)
    {
      using (var ms = new MemoryStream())
      {
        var alg = Rijndael.Create();
        alg.Key = key;
        alg.IV = iv;
        // Rijndael.Create defaults to CBC mode with PKCS7 padding. The CryptoStream must be
        // disposed before ToArray, because disposing writes the final block and strips the
        // padding; reading the buffer earlier would lose the last block.
        using (var cs = new CryptoStream(ms, alg.CreateDecryptor(), CryptoStreamMode.Write))
        {
          cs.Write(cipherData, 0, cipherData.Length);
        }
        return ms.ToArray();
      }
    }
  }
}
