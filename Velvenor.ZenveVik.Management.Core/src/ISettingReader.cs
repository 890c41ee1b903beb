/*
 * Declares typed setting lookup by name, with an overload that also takes a default of the same
 * type.
 */
namespace Velvenor.ZenveVik.Management.Core
{
  public interface ISettingReader
  {
    T GetValue<T>(string name);

    T GetValue<T>(string name, T defaultValue);
  }
}
