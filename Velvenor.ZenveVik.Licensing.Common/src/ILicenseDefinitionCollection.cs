/*
 * Exposes a collection's license definitions as an enumerable through its Values property.
 */
using System.Collections.Generic;

namespace Velvenor.ZenveVik.Licensing.Common
{
  public interface ILicenseDefinitionCollection
  {
    IEnumerable<LicenseDefinition> Values { get; }
  }
}
