using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Velvenor.ZenveVik.Management.Common.Devices
{
    /// <summary>
    /// Turns a device search line into filters on the server's device index, in the way
    /// UserSearchConditionArgumentParser does for users.
    /// </summary>
    public class DeviceSearchConditionArgumentParser : AbstractSearchConditionArgumentParser
    {
        static DeviceSearchConditionArgumentParser instance;

        static Dictionary<string, DeviceFilterProperty> properties;

        static DeviceSearchConditionArgumentParser()
        {
            // Case-insensitive keys let "name", "NAME" and "Name" resolve to the same property.
            properties = new Dictionary<string, DeviceFilterProperty>(StringComparer.InvariantCultureIgnoreCase);
            foreach (DeviceFilterProperty item in Enum.GetValues(typeof(DeviceFilterProperty)).Cast<DeviceFilterProperty>())
            {
                properties.Add(item.ToString(), item);
            }
        }

        public DeviceSearchConditionArgumentParser()
        {
        }

        public static DeviceSearchConditionArgumentParser Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DeviceSearchConditionArgumentParser();
                }

                return instance;
            }
        }

        public ICollection<string> PropertyNames
        {
            get
            {
                // SearchKey is the default property, so it is left out of the listed names.
                return properties.Keys
                    .Except(new List<string> { DeviceFilterProperty.SearchKey.ToString() })
                    .OrderBy(x => x)
                    .ToList();
            }
        }

        /// <summary>
        /// IDs compare as numbers and the creation time as a date with the typed operator; every
        /// other property becomes a wildcard or pattern filter, whatever operator was typed.
        /// </summary>
        protected override Filter CreateFilter(string propertyName, string propertyValue, FilterOption? filterOption, bool ignoreCase)
        {
            if (propertyName == null)
            {
                throw new ArgumentNullException("propertyName");
            }

            if (string.IsNullOrEmpty(propertyValue))
            {
                throw new ArgumentException("propertyValue is null or empty");
            }

            DeviceFilterProperty? prop = ResolveDeviceFilterPropertyName(propertyName);
            if (prop.HasValue == false)
            {
                return null;
            }

            var option = FilterOption.IsWildcardMatch;
            object value = propertyValue;
            if (prop == DeviceFilterProperty.SearchKey || prop == DeviceFilterProperty.DeviceVariable || prop == DeviceFilterProperty.DeviceGroup || prop == DeviceFilterProperty.PrimaryUser)
            {
                option = FilterOption.ContainsPattern;
            }

            if (prop == DeviceFilterProperty.SearchKey)
            {
                // Wraps the search key in stars so it matches anywhere; stars already present are
                // not doubled.
                var newpropertyValue = !propertyValue.StartsWith("*") ? "*" + propertyValue : propertyValue;
                newpropertyValue = !newpropertyValue.EndsWith("*") ? newpropertyValue + "*" : newpropertyValue;
                value = newpropertyValue;
            }
            else if (prop == DeviceFilterProperty.ID || prop == DeviceFilterProperty.DeviceTypeID)
            {
                // An unparsable value leaves the id at 0, so the filter asks for id 0.
                int id;
                int.TryParse(propertyValue, out id);
                option = FilterOption.Equal;
                value = id;
            }
            else if (prop == DeviceFilterProperty.CreationTime)
            {
                // A word without an operator asks for the exact time.
                DateTime creationTime;
                DateTime.TryParse(propertyValue, CultureInfo.InvariantCulture, DateTimeStyles.None, out creationTime);
                option = filterOption ?? FilterOption.Equal;
                value = creationTime;
            }

            return new Filter() { PropertyName = prop.ToString(), Value = value, IgnoreCase = ignoreCase, Option = option };
        }

        protected override string GetDefaultPropertyName()
        {
            return DeviceFilterProperty.SearchKey.ToString();
        }

        protected override string ResolvePropertyName(string propertyName)
        {
            DeviceFilterProperty? prop = ResolveDeviceFilterPropertyName(propertyName);
            if (prop.HasValue == false)
            {
                return String.Empty;
            }

            return prop.ToString();
        }

        private DeviceFilterProperty? ResolveDeviceFilterPropertyName(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                return null;
            }

            if (properties.ContainsKey(propertyName) == false)
            {
                return null;
            }

            return properties[propertyName];
        }
    }
}
