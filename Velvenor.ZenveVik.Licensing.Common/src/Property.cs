/*
 * Holds a typed value under a PropertyName; StringValue formats it with the invariant culture, so
 * the text does not depend on the machine's locale.
 */
using System;
using System.Globalization;

namespace Velvenor.ZenveVik.Licensing.Common
{
  public class Property<T> : IProperty
  {
    public Property(PropertyName name, T value)
    {
      Name = name;
      Value = value;
    }

    public PropertyName Name { get; private set; }

    public T Value { get; private set; }

    public string StringValue
    {
      get { return Convert.ToString(Value, CultureInfo.InvariantCulture); }
    }
  }
}
