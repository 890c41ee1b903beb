/*
 * Represents a version by its major and minor numbers, read from and written as "major.minor" text
 * in the invariant culture. ReadFromString sets no label and ignores any parts after the second,
 * so "3.1.7" reads as 3.1 and prints as "3.1".
 */
using System;
using System.Globalization;

namespace Velvenor.ZenveVik.Licensing.Common
{
  /// <summary>
  /// Major and minor number of a licensed software version. The optional label is display text
  /// only: it is not written by ToString and takes no part in equality.
  /// </summary>
  public class SoftwareVersion
  {
    public SoftwareVersion(Version version)
      : this(version.Major, version.Minor)
    {
    }

    public SoftwareVersion(int major, int minor)
      : this(major, minor, null)
    {
    }

    public SoftwareVersion(int major, int minor, string label)
    {
      Major = major;
      Minor = minor;
      Label = label;
    }

    public int Major { get; private set; }

    public int Minor { get; private set; }

    public string Label { get; private set; }

    public static SoftwareVersion ReadFromString(string value)
    {
      if (string.IsNullOrEmpty(value))
      {
        throw new ArgumentException("value is null or empty");
      }

      var parts = value.Split('.');

      // A text with no dot, such as "3", splits into one part and fails here.
      if (parts.Length < 2)
      {
        throw new ArgumentException("unknown version format");
      }

      // int.Parse throws FormatException when a part is not a whole number, as in "3.x".
      return new SoftwareVersion(int.Parse(parts[0], CultureInfo.InvariantCulture), int.Parse(parts[1], CultureInfo.InvariantCulture));
    }

    public override string ToString()
    {
      return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", Major, Minor);
    }

    public override bool Equals(object obj)
    {
      // Comparing exact types means an instance never equals one of a derived type.
      if (obj == null || GetType() != obj.GetType())
      {
        return false;
      }

      var other = (SoftwareVersion)obj;

      return other.Major == Major && other.Minor == Minor;
    }

    public override int GetHashCode()
    {
      // 1.2 and 2.1 give the same hash but still differ under Equals.
      return Major.GetHashCode() ^ Minor.GetHashCode();
    }
  }
}
