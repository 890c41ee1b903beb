/*
 * Keeps properties keyed by PropertyName and turns them to and from one tab-separated string of
 * Name=Value entries. ReadFromString fills the dictionary with Property<string> entries, ToString
 * writes each StringValue, and Equals compares those texts, so a collection compares by name and
 * text only.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velvenor.ZenveVik.Licensing.Common
{
  /// <summary>
  /// The properties of a key, written as tab-separated "Name=Value" entries after the fixed fields
  /// of KeyData. Values read back from a string are plain text.
  /// </summary>
  public class PropertyCollection : IPropertyCollection
  {
    private const char DataSeparator = '\t';

    private const char ValueSeparator = '=';

    private readonly Dictionary<PropertyName, IProperty> properties = new Dictionary<PropertyName, IProperty>();

    public IProperty this[PropertyName name]
    {
      get { return properties[name]; }
    }

    public IEnumerable<PropertyName> PropertyNames
    {
      get { return properties.Keys; }
    }

    public static PropertyCollection ReadFromString(string value)
    {
      if (string.IsNullOrEmpty(value))
      {
        throw new ArgumentException("value is null or empty");
      }

      var result = new PropertyCollection();

      // RemoveEmptyEntries drops empty pieces, so doubled or trailing tabs still give only the
      // real entries.
      foreach (var entry in value.Split(new[] { DataSeparator }, StringSplitOptions.RemoveEmptyEntries))
      {
        // Only the first '=' splits, so an entry "N=a=b" gives the name "N" and the value "a=b".
        var index = entry.IndexOf(ValueSeparator);

        if (index < 0)
        {
          throw new ArgumentException("unknown property structure");
        }

        // Enum.Parse is case-sensitive and throws ArgumentException for a name that is not a
        // PropertyName member.
        var name = (PropertyName)Enum.Parse(typeof(PropertyName), entry.Substring(0, index));

        // Dictionary.Add throws ArgumentException when a name occurs twice in the string.
        result.properties.Add(name, new Property<string>(name, entry.Substring(index + 1)));
      }

      return result;
    }

    public override string ToString()
    {
      // Entries come out in dictionary enumeration order; ReadFromString accepts them in any
      // order.
      return string.Join(DataSeparator.ToString(), properties.Values.Select(x => x.Name + ValueSeparator.ToString() + x.StringValue).ToArray());
    }

    public override bool Equals(object obj)
    {
      if (obj == null || GetType() != obj.GetType())
      {
        return false;
      }

      var other = (PropertyCollection)obj;

      // Names are unique keys, so equal counts plus every name found with the same text mean the
      // same set of properties.
      return other.properties.Count == properties.Count &&
        properties.Values.All(x => other.properties.ContainsKey(x.Name) && other.properties[x.Name].StringValue == x.StringValue);
    }

    public override int GetHashCode()
    {
      // Only the names feed the hash, so collections that are equal under Equals hash alike; XOR
      // makes the order of names irrelevant.
      return properties.Keys.Aggregate(0, (hash, name) => hash ^ name.GetHashCode());
    }
  }
}
