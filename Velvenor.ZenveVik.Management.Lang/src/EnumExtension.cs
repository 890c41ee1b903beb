/*
 * Turns an enum value into display text by reading the LocalizedDescriptionAttribute on its
 * member, and falls back to the value's name.
 */
using System.ComponentModel;

namespace Velvenor.ZenveVik.Management.Lang
{
    public static class EnumExtension
    {
        public static string ToDescription(this System.Enum enumObject)
        {
            var attributes = enumObject.GetType().GetMember(enumObject.ToString());
            if (attributes != null && attributes.Length > 0)
            {
                var attrs = attributes[0].GetCustomAttributes(typeof(LocalizedDescriptionAttribute), false);
                if (attrs != null && attrs.Length > 0)
                {
                    LocalizedDescriptionAttribute desc = attrs[0] as LocalizedDescriptionAttribute;
                    return desc.Description;
                }
            }
            // Some values match no single member, such as a flags combination like "Read, Write"
            // or an undefined number. These also reach this line and return ToString().
            return enumObject.ToString();
        }

    }
}
