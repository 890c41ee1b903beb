/*
 * Checks a license key against a collection of license definitions. A key passes only if a
 * definition exists for its component with the same major version. The definition with the highest
 * minor version is then chosen, and it must allow the key's edition and declare every property
 * name the key carries.
 */
using System.Linq;

namespace Velvenor.ZenveVik.Licensing.Common
{
  public class KeyDataValidator : IKeyDataValidator
  {
    private readonly ILicenseDefinitionCollection collection;

    public KeyDataValidator(ILicenseDefinitionCollection collection)
    {
      this.collection = collection;
    }

    public bool Validate(KeyData keyData)
    {
      var result = this.collection.Values.ToList().FindAll(
        delegate(LicenseDefinition x)
        {
          return x.ComponentType == keyData.ComponentType;
        });

      if (result.Count > 0)
      {
        // Only the major version of the key is compared. For definitions 2.1 and 2.3 and a key at
        // 2.0, the 2.3 definition is chosen, even though its minor version is higher than the
        // key's.
        var subresult = (from x in result
                         where x.SoftwareVersion.Major == keyData.SoftwareVersion.Major
                         orderby x.SoftwareVersion.Minor descending
                         select x).FirstOrDefault();

        if (subresult != null)
        {

          if (subresult.EditionTypes.Contains(keyData.EditionType))
          {
            var names = from x in subresult.Properties
                        select x.Name;

            // Only property names are checked, not their values. A key with no properties passes,
            // and a single name the definition does not declare makes the key invalid.
            foreach (var item in keyData.PropertyCollection.PropertyNames)
            {
              if (!names.Contains(item))
              {
                return false;
              }
            }
          }
          else
          {
            return false;
          }
        }
        else
        {
          return false;
        }
      }
      else
      {
        return false;
      }

      return true;
    }
  }
}
