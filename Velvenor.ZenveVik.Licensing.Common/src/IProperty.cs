/*
 * A property known by its PropertyName, with its value given as text.
 */
namespace Velvenor.ZenveVik.Licensing.Common
{
  public interface IProperty
  {
    PropertyName Name { get; }

    string StringValue { get; }
  }
}
