/*
 * Carries one enum choice between the device type service and the page in both directions. Reading
 * from the service stamps each value with a fresh random Guid. Writing back copies the ID, both
 * names and the sort order, but drops that Guid.
 */
using System;
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    /// <summary>
    /// One choice of an enum data type. Guid only tells the values apart on the page, before new
    /// ones have an ID; the server never sees it.
    /// </summary>
    public class EnumValue
    {
        public EnumValue()
        {
        }

        [LocalizedDisplayName("ID", NameResourceType = typeof(NameStrings))]
        public int ID { get; set; }

        public Guid Guid { get; set; }

        [LocalizedDisplayName("VALUE_NAME", NameResourceType = typeof(NameStrings))]
        public string ValueName { get; set; }

        [LocalizedDisplayName("VALUE_DISPLAY_NAME", NameResourceType = typeof(NameStrings))]
        public string ValueDisplayName { get; set; }

        [LocalizedDisplayName("SORT_ORDER", NameResourceType = typeof(NameStrings))]
        public int SortOrder { get; set; }

        public static EnumValue ConvertFromServiceObject(Common.DeviceTypes.EnumValue enumValue)
        {
            // Guid.NewGuid runs on every conversion, so loading the same server value twice gives
            // two different Guids; they stay stable only within one loaded model.
            return new EnumValue
            {
                ID = enumValue.ID,
                Guid = Guid.NewGuid(),
                ValueName = enumValue.ValueName,
                ValueDisplayName = enumValue.ValueDisplayName,
                SortOrder = enumValue.SortOrder
            };
        }

        public static Common.DeviceTypes.EnumValue ConvertToServiceObject(EnumValue enumValue)
        {
            // A null argument here or in ConvertFromServiceObject throws a NullReferenceException,
            // because the fields are read without a check.
            return new Common.DeviceTypes.EnumValue
            {
                ID = enumValue.ID,
                ValueName = enumValue.ValueName,
                ValueDisplayName = enumValue.ValueDisplayName,
                SortOrder = enumValue.SortOrder
            };
        }
    }
}
