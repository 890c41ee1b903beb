using System.Web;
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
 /// <summary>
 /// Product editions, ordered from None = 0 up to Enterprise = 5. Any code comparing editions by
 /// number relies on this ascending order.
 /// </summary>
 public   enum EditionType
    {
        /// <summary>
        /// The none
        /// </summary>
        [LocalizedDescription("EDITIONTYPE_NONE", NameResourceType = typeof(EnumStrings))]
     None = 0,
     /// <summary>
     /// The free
     /// </summary>
     [LocalizedDescription("EDITIONTYPE_FREE", NameResourceType = typeof(EnumStrings))]
     Free = 1,
     /// <summary>
     /// The demo
     /// </summary>
     [LocalizedDescription("EDITIONTYPE_DEMO", NameResourceType = typeof(EnumStrings))]
     Demo = 2,
     /// <summary>
     /// The standard
     /// </summary>
     [LocalizedDescription("EDITIONTYPE_STANDARD", NameResourceType = typeof(EnumStrings))]
     Standard = 3,
     /// <summary>
     /// The professional
     /// </summary>
     [LocalizedDescription("EDITIONTYPE_PROFESSIONAL", NameResourceType = typeof(EnumStrings))]
     Professional = 4,
     /// <summary>
     /// The enterprise
     /// </summary>
     [LocalizedDescription("EDITIONTYPE_ENTERPRISE", NameResourceType = typeof(EnumStrings))]
     Enterprise = 5
    }
}
