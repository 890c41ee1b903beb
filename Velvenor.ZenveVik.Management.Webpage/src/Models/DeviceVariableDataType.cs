/*
 * Names the data types a device variable can have, string, boolean or enum, each keyed into
 * EnumStrings.
 */
using System;
using System.Web;
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public enum DeviceVariableDataType
    {
        [LocalizedDescription("DEVICEVARIABLETYPE_STRING", NameResourceType = typeof(EnumStrings))]
        String  = 1,
        [LocalizedDescription("DEVICEVARIABLETYPE_BOOLEAN", NameResourceType = typeof(EnumStrings))]
        Bool    = 2,
        /// <summary>
        /// The values are 1, 2 and 4 with no [Flags] attribute and no zero member, so both the
        /// default value and a value such as 3 are unnamed.
        /// </summary>
        [LocalizedDescription("DEVICEVARIABLETYPE_ENUM", NameResourceType = typeof(EnumStrings))]
        Enum    = 4
    }
}
