/*
 * Compliance result with implicit values 0 to 3 in declaration order, each member shown through
 * its localized EnumStrings key.
 */
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Webpage.Models {
    public enum ComplianceState {
        [LocalizedDescription("COMPLIANCESTATE_NONCOMPLIANT", NameResourceType = typeof(EnumStrings))]
        NonCompliant,
        [LocalizedDescription("COMPLIANCESTATE_COMPLIANT", NameResourceType = typeof(EnumStrings))]
        Compliant,
        [LocalizedDescription("COMPLIANCESTATE_UNKNOWN", NameResourceType = typeof(EnumStrings))]
        Unknown,
        [LocalizedDescription("COMPLIANCESTATE_NONE", NameResourceType = typeof(EnumStrings))]
        None
    }
}
