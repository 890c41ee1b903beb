/*
 * Holds one status message row for a device. StatusViewerManager fills it, setting Severity and
 * MessageType to -1 when the column is null.
 */
namespace Velvenor.ZenveVik.Management.Sccm
{
    using System;

    public class StatusMessageItem
    {
        public StatusMessageItem()
        {

        }

        public long RecordID { get; set; }

        public int Severity { get; set; }

        public int MessageID { get; set; }

        public int MessageType { get; set; }

        public string SiteCode { get; set; }

        public DateTime DateTime { get; set; }

        public string DeviceName { get; set; }

        public string Component { get; set; }

        /// <summary>
        /// Stays null when the row's module has no matching message resource.
        /// </summary>
        public string Description { get; set; }
    }
}
