/*
 * Looks up properties by PropertyName and lists the names a collection holds.
 */
using System.Collections.Generic;

namespace Velvenor.ZenveVik.Licensing.Common
{
  public interface IPropertyCollection
  {
    IProperty this[PropertyName name] { get; }

    IEnumerable<PropertyName> PropertyNames { get; }
  }
}
