/*
 * Declares one call that turns a cipher text into a plain string.
 */
namespace Velvenor.ZenveVik.Licensing.Common
{
  public interface IDecryptionStrategie
  {
    string DecryptString(string cipherText);
  }
}
