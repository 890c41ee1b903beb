/*
 * Declares one check that returns whether a KeyData instance passes validation.
 */
namespace Velvenor.ZenveVik.Licensing.Common
{
  public interface IKeyDataValidator
  {
    bool Validate(KeyData keyData);
  }
}
