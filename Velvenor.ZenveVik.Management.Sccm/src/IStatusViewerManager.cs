/*
 * Declares a lookup of status viewer messages for one device name, with a CultureInfo passed
 * alongside it.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Velvenor.ZenveVik.Management.Sccm
{
    public interface IStatusViewerManager
    {
        ICollection<StatusMessageItem> ListStatusViewerMessages(string deviceName, CultureInfo cultureInfo);
    }
}
