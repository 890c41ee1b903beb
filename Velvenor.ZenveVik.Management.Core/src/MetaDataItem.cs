/*
 * Holds a device type name together with its template's creator and creation time.
 */
using System;

namespace Velvenor.ZenveVik.Management.Core
{
    public struct MetaDataItem
    {
        public string DeviceTypeName { get; set; }
        public string TemplateCreator { get; set; }
        public DateTime TemplateCreationTime { get; set; }
    }
}
