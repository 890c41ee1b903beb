/*
 * Prepares service license data for display. Dates become day.month.year text, device limits
 * become counts or an unlimited label, and the customer is hidden behind a dash for the free
 * edition. ConvertFromServiceObject maps the service edition through EnumConverter and copies the
 * rest. All derived strings and flags are computed on each read from the stored values, so the
 * order in which properties are set does not matter.
 */
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;
using System;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public class LicenseInfo
    {
        private string customer;

        public LicenseInfo() { }

        [LocalizedDisplayName("LICENSE_CUSTOMER", NameResourceType = typeof(NameStrings))]
        public string Customer
        {
            // Free shows "-" whatever customer was stored. None still shows the stored customer,
            // even though IsFreeVersion counts None as free.
            get { return this.EditionType == EditionType.Free ? "-" : customer; }
            set { customer = value; }
        }

        public EditionType EditionType { get; set; }

        [LocalizedDisplayName("LICENSE_EDITION", NameResourceType = typeof(NameStrings))]
        public string EditionTypeName => this.EditionType.ToDescription();

        public bool IsFreeVersion => this.EditionType == EditionType.Free || this.EditionType == EditionType.None;

        /// <summary>
        /// TimeSpan.Days truncates toward zero. With 14 days 23 hours left it gives 14, which
        /// counts as soon; with 15 days 1 hour left it gives 15, which does not. An end date
        /// already past gives zero or a negative value, which also counts.
        /// </summary>
        public bool WillExpireSoon => (this.LicenseEnd - DateTime.Now).Days <= 14;

        public DateTime LicenseStart { get; set; }

        [LocalizedDisplayName("LICENSE_START", NameResourceType = typeof(NameStrings))]
        public string LicenseStartStringValue => LicenseStart.ToString("dd.MM.yyyy");

        public DateTime LicenseEnd { get; set; }

        [LocalizedDisplayName("LICENSE_END", NameResourceType = typeof(NameStrings))]
        public string LicenseEndStringValue => LicenseEnd.ToString("dd.MM.yyyy");

        public int NumDevices { get; set; }
        public int NumDeviceTypes { get; set; }

        [LocalizedDisplayName("NUMBER_OF_LICENSED_DEVICES", NameResourceType = typeof(NameStrings))]
        public string NumDevicesStringValue
        {
            get
            {
                // int.MaxValue is the value rendered as the unlimited text. Every other count,
                // including zero or a negative number, prints as a plain number.
                if (int.MaxValue != NumDevices) { return NumDevices.ToString(); }
                return GuiStrings.UNLIMITED;
            }
        }

        [LocalizedDisplayName("NUMBER_OF_LICENSED_DEVICE_TYPES", NameResourceType = typeof(NameStrings))]
        public string NumDeviceTypesStringValue
        {
            get
            {
                if (int.MaxValue != NumDeviceTypes) { return NumDeviceTypes.ToString(); }
                return GuiStrings.UNLIMITED;
            }
        }

        public bool IsValid { get; set; }

        public static LicenseInfo ConvertFromServiceObject(Common.Licensing.LicenseInfo serviceLicenseInfo)
        {
            return new LicenseInfo()
            {
                Customer = serviceLicenseInfo.Customer,
                EditionType = EnumConverter.ConvertToWebpageEnum(serviceLicenseInfo.EditionType),
                LicenseStart = serviceLicenseInfo.LicenseStart,
                LicenseEnd = serviceLicenseInfo.LicenseEnd,
                NumDevices = serviceLicenseInfo.NumDevices,
                NumDeviceTypes = serviceLicenseInfo.NumDeviceTypes,
                IsValid = serviceLicenseInfo.IsValid
            };
        }
    }
}
