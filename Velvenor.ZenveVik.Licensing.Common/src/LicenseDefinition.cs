/*
 * Describes what a license may contain for one component and software version: the editions it
 * allows and the properties a key may carry. KeyDataValidator matches keys against these
 * definitions by component and major version. All values are set once in the constructor, after
 * null checks and a check that at least one edition is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velvenor.ZenveVik.Licensing.Common
{
  public class LicenseDefinition
  {
    /// <summary>
    /// Supplies an empty property list, so a key matched to this definition passes validation only
    /// if it has no properties.
    /// </summary>
    public LicenseDefinition(ComponentType componentType, SoftwareVersion softwareVersion, IEnumerable<EditionType> editionTypes)
      : this(componentType, softwareVersion, editionTypes, new List<IProperty>())
    {
    }

    public LicenseDefinition(ComponentType componentType, SoftwareVersion softwareVersion, IEnumerable<EditionType> editionTypes, IEnumerable<IProperty> properties)
    {
      if (softwareVersion == null)
      {
        throw new ArgumentNullException("softwareVersion");
      }
      if (editionTypes == null)
      {
        throw new ArgumentNullException("editionTypes");
      }
      // Count enumerates the sequence once here. The sequence is stored as a reference, not
      // copied, so a lazy sequence is enumerated again each time EditionTypes or Properties is
      // used later.
      if (editionTypes.Count() == 0)
      {
        throw new ArgumentException("no editionType defined");
      }
      if (properties == null)
      {
        throw new ArgumentNullException("properties");
      }

      this.ComponentType = componentType;
      this.SoftwareVersion = softwareVersion;
      this.EditionTypes = editionTypes;
      this.Properties = properties;
    }

    public ComponentType ComponentType { get; private set; }

    public SoftwareVersion SoftwareVersion { get; private set; }

    public IEnumerable<EditionType> EditionTypes { get; private set; }

    public IEnumerable<IProperty> Properties { get; private set; }
  }
}
