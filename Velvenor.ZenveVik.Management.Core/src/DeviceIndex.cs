/*
 * Holds a flattened, read-only snapshot of one device built for text searching. Multi-valued
 * fields are stored as separator-wrapped strings. The constructor fills every property and then
 * builds SearchKey once from them, so the key always matches the values it was built from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
namespace Velvenor.ZenveVik.Management.Core
{
    public class DeviceIndex
    {
        /// <summary>
        /// A tab, used both to join list items and to delimit values in SearchKey.
        /// </summary>
        public const string Separator = "\t";

        public DeviceIndex(int id, string name, int deviceTypeID, string deviceTypeName, string macAddress, Guid? smBiosGuid, DateTime creationTime, IEnumerable<string> deviceVariables, IEnumerable<string> deviceGroups, IEnumerable<string> primaryUserNames)
        {
            this.ID = id;
            this.Name = name;
            this.DeviceTypeID = deviceTypeID;
            this.DeviceType = deviceTypeName;
            this.MacAddress = macAddress;
            // A missing GUID becomes an empty string, which leaves it out of the search key.
            this.SMBiosGuid = smBiosGuid.HasValue ? smBiosGuid.ToString() : string.Empty;
            this.CreationTime = creationTime;
            this.DeviceVariable = ItemsToString(deviceVariables);
            this.DeviceGroup = ItemsToString(deviceGroups);
            this.PrimaryUser = ItemsToString(primaryUserNames);
            
            CreateSearchKey();
        }

        public int ID
        { get; private set; }

        public string Name
        { get; private set; }

        public int DeviceTypeID
        { get; private set; }

        public string DeviceType
        { get; private set; }

        public string MacAddress
        { get; private set; }

        public string SMBiosGuid
        { get; private set; }

        public DateTime CreationTime
        { get; private set; }

        public string DeviceVariable
        { get; private set; }

        public string DeviceGroup
        { get; private set; }

        public string PrimaryUser
        { get; private set; }

        public string SearchKey
        { get; private set; }

        /// <summary>
        /// Null and empty lists both give an empty string. Otherwise the items are wrapped with
        /// separators on both ends, so ["a","b"] becomes "\ta\tb\t".
        /// </summary>
        private static string ItemsToString(IEnumerable<string> items)
        {
            if (items == null)
                return string.Empty;

            if (!items.Any())
                return string.Empty;

            return Separator + string.Join(Separator, items) + Separator;
        }

        /// <summary>
        /// Every value ends up with a separator on both sides. Suppose Name is "PC1", DeviceType is
        /// "Laptop", there is no MAC or GUID, and the variables are ["a","b"]. The scalar fields
        /// first give "PC1\tLaptop\t", the leading tab makes "\tPC1\tLaptop\t", and the variables,
        /// with their leading tab trimmed, are appended to give "\tPC1\tLaptop\ta\tb\t".
        /// </summary>
        private void CreateSearchKey()
        {
            StringBuilder sb = new StringBuilder();

            if (!string.IsNullOrEmpty(Name))
            {
                sb.Append(Name);
                sb.Append(Separator);
            }

            if (!string.IsNullOrEmpty(DeviceType))
            {
                sb.Append(DeviceType);
                sb.Append(Separator);
            }

            if (!string.IsNullOrEmpty(MacAddress))
            {
                sb.Append(MacAddress);
                sb.Append(Separator);
            }

            if (!string.IsNullOrEmpty(SMBiosGuid))
            {
                sb.Append(SMBiosGuid);
                sb.Append(Separator);
            }

            // The leading separator is inserted only after the scalar fields, so it is never
            // doubled and is skipped when none of them is set.
            if (sb.Length > 0)
                sb.Insert(0, Separator);

            if (!string.IsNullOrEmpty(DeviceVariable))
            {
                // When the key already ends with a separator, the list's own leading tab is
                // trimmed to avoid an empty slot. TrimStart removes every leading tab, not just
                // one. When the key is still empty, the list keeps its leading tab.
                sb.Append(sb.Length > 0 ? DeviceVariable.TrimStart(Separator.ToCharArray()) : DeviceVariable);
            }

            if (!string.IsNullOrEmpty(DeviceGroup))
            {
                sb.Append(sb.Length > 0 ? DeviceGroup.TrimStart(Separator.ToCharArray()) : DeviceGroup);
            }

            if (!string.IsNullOrEmpty(PrimaryUser))
            {
                sb.Append(sb.Length > 0 ? PrimaryUser.TrimStart(Separator.ToCharArray()) : PrimaryUser);
            }

            SearchKey = sb.ToString();
        }
    }
}
