/*
 * Holds the fields of a license key and converts them to and from a single tab-separated line.
 * ToString writes nine fixed fields followed by the property collection, and ReadFromString reads
 * them back in the same order. Dates are stored at one-second precision, and equality and hashing
 * compare dates through that same text form, so two instances that differ only below a second are
 * treated as equal.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Velvenor.ZenveVik.Licensing.Common
{
  public class KeyData
  {
    /// <summary>
    /// Fourteen digits running from year to second; milliseconds and DateTimeKind are lost on a
    /// round trip.
    /// </summary>
    private const string DateFormat = "yyyyMMddHHmmss";

    private const char DataSeparator = '\t';

    /// <summary>
    /// Provider, creator and customer must be non-empty, and the version and property collection
    /// must be non-null. The three dates are stored without any checks.
    /// </summary>
    public KeyData(ComponentType componentType, EditionType editionType, string provider, string creator, DateTime dateCreated, DateTime licenseStart, DateTime licenseEnd, string customer, SoftwareVersion softwareVersion, IPropertyCollection propertyCollection)
    {
      if (string.IsNullOrEmpty(provider))
      {
        throw new ArgumentException("provider is null or empty");
      }
      if (string.IsNullOrEmpty(creator))
      {
        throw new ArgumentException("creator is null or empty");
      }
      if (string.IsNullOrEmpty(customer))
      {
        throw new ArgumentException("customer is null or empty");
      }
      if (softwareVersion == null)
      {
        throw new ArgumentNullException("softwareVersion");
      }
      if (propertyCollection == null)
      {
        throw new ArgumentNullException("propertyCollection");
      }

      ComponentType = componentType;
      EditionType = editionType;
      Provider = provider;
      Creator = creator;
      DateCreated = dateCreated;
      LicenseStart = licenseStart;
      LicenseEnd = licenseEnd;
      Customer = customer;
      SoftwareVersion = softwareVersion;
      PropertyCollection = propertyCollection;
    }

    public ComponentType ComponentType { get; private set; }

    public EditionType EditionType { get; private set; }

    public string Provider { get; private set; }

    public string Creator { get; private set; }

    public DateTime DateCreated { get; private set; }

    public DateTime LicenseStart { get; private set; }

    public DateTime LicenseEnd { get; private set; }

    public string Customer { get; private set; }

    public SoftwareVersion SoftwareVersion { get; private set; }

    public IPropertyCollection PropertyCollection { get; private set; }

    public static KeyData ReadFromString(string value)
    {
      if (string.IsNullOrEmpty(value))
      {
        throw new ArgumentException("value is null or empty");
      }

      // Empty entries are dropped. When the property collection writes as an empty string, the
      // trailing tab after the version adds nothing, so exactly nine fields remain.
      var data = value.Split(new[] { DataSeparator }, StringSplitOptions.RemoveEmptyEntries).ToList();

      // The nine fixed fields are required; any further entries belong to the property collection.
      if (data.Count < 9)
      {
        throw new ArgumentException("unknown data structure");
      }

      // Parses the enum member name written by ToString and throws on a name it does not know.
      var componentType = (ComponentType)Enum.Parse(typeof(ComponentType), data[0]);

      var editionType = (EditionType)Enum.Parse(typeof(EditionType), data[1]);

      var provider = data[2];

      var creater = data[3];

      // The date must match the fourteen-digit format exactly, otherwise a FormatException is
      // thrown.
      var dateCreated = DateTime.ParseExact(data[4], DateFormat, CultureInfo.InvariantCulture);

      var licenseStart = DateTime.ParseExact(data[5], DateFormat, CultureInfo.InvariantCulture);

      var licenseEnd = DateTime.ParseExact(data[6], DateFormat, CultureInfo.InvariantCulture);

      var customer = data[7];

      var softwareVersion = SoftwareVersion.ReadFromString(data[8]);

      // Every entry after the ninth is joined back together with tabs, so the property collection
      // gets its own tab-separated text unchanged, minus any empty entries removed by the split.
      var cleanedKeyData = string.Join(DataSeparator.ToString(), data.Skip(9).ToArray());

      IPropertyCollection propertyCollection = null;

      // With no trailing entries the key gets a new empty collection rather than null, which keeps
      // the constructor's null check satisfied.
      if (!string.IsNullOrEmpty(cleanedKeyData))
      {
        propertyCollection = Velvenor.ZenveVik.Licensing.Common.PropertyCollection.ReadFromString(cleanedKeyData);
      }
      else
      {
        propertyCollection = new PropertyCollection();
      }

      return new KeyData(componentType, editionType, provider, creater, dateCreated, licenseStart, licenseEnd, customer, softwareVersion, propertyCollection);
    }

    /// <summary>
    /// Writes the fields in the same order ReadFromString reads them: component, edition, provider,
    /// creator, the three dates, customer, version, then the properties.
    /// </summary>
    public override string ToString()
    {
      var sb = new StringBuilder();
      sb.Append(ComponentType);
      sb.Append(DataSeparator);
      sb.Append(EditionType);
      sb.Append(DataSeparator);
      sb.Append(Provider);
      sb.Append(DataSeparator);
      sb.Append(Creator);
      sb.Append(DataSeparator);
      sb.Append(DateCreated.ToString(DateFormat));
      sb.Append(DataSeparator);
      sb.Append(LicenseStart.ToString(DateFormat));
      sb.Append(DataSeparator);
      sb.Append(LicenseEnd.ToString(DateFormat));
      sb.Append(DataSeparator);
      sb.Append(Customer);
      sb.Append(DataSeparator);
      sb.Append(SoftwareVersion);
      sb.Append(DataSeparator);
      sb.Append(PropertyCollection);
      return sb.ToString();
    }

    /// <summary>
    /// Only an object of exactly the same runtime type can be equal, so a subclass instance never
    /// equals a KeyData. The three dates are compared as formatted strings rather than as DateTime
    /// values.
    /// </summary>
    public override bool Equals(object obj)
    {
      if (obj == null || GetType() != obj.GetType())
      {
        return false;
      }

      var other = (KeyData)obj;

      if (other.ComponentType == ComponentType && 
        other.EditionType == EditionType && 
        other.Provider.Equals(Provider) && 
        other.Creator.Equals(Creator) && 
        other.DateCreated.ToString(DateFormat).Equals(DateCreated.ToString(DateFormat)) && 
        other.LicenseStart.ToString(DateFormat).Equals(LicenseStart.ToString(DateFormat)) && 
        other.LicenseEnd.ToString(DateFormat).Equals(LicenseEnd.ToString(DateFormat)) && 
        other.Customer.Equals(Customer) && 
        other.SoftwareVersion.Equals(SoftwareVersion) && 
        other.PropertyCollection.Equals(PropertyCollection))
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// XORs the hashes of the same parts that Equals compares, with the dates hashed as formatted
    /// text, so equal instances always produce equal hashes.
    /// </summary>
    public override int GetHashCode()
    {
      return ComponentType.GetHashCode() ^ 
        EditionType.GetHashCode() ^ 
        Provider.GetHashCode() ^ 
        Creator.GetHashCode() ^
        DateCreated.ToString(DateFormat).GetHashCode() ^ 
        LicenseStart.ToString(DateFormat).GetHashCode() ^ 
        LicenseEnd.ToString(DateFormat).GetHashCode() ^ 
        Customer.GetHashCode() ^ 
        SoftwareVersion.GetHashCode() ^ 
        PropertyCollection.GetHashCode();
    }
  }
}
