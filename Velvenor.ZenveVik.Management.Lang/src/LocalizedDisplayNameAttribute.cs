/*
 * Supplies display names that come from a resource class. The constructor's key is kept as the
 * base display name. Once NameResourceType is set, that key names a public static property, and
 * its value is returned instead.
 */
using System;
using System.Reflection;
using System.ComponentModel;

namespace Velvenor.ZenveVik.Management.Lang
{
    public class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        private PropertyInfo nameProperty;
        private Type resourceType;

        public LocalizedDisplayNameAttribute(string displayNameKey) : base(displayNameKey)
        {
        }

        public Type NameResourceType
        {
            get
            {
                return resourceType;
            }
            set
            {
                resourceType = value;
                // The lookup uses the raw key from the base class. If no property matches,
                // nameProperty stays null and the key is shown as is.
                nameProperty = resourceType.GetProperty(base.DisplayName, BindingFlags.Static | BindingFlags.Public);
            }
        }

        public override string DisplayName
        {
            get
            {
                if (nameProperty == null)
                {
                    return base.DisplayName;
                }

                // The first argument does not matter for a static property. A value that is not a
                // string makes this cast throw.
                return (string)nameProperty.GetValue(nameProperty.DeclaringType, null);
            }
        }
    }
}
