using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    /// <summary>
    /// The allocation state of a resource.
    /// </summary>
    public enum ResourceAllocationState
    {
        /// <summary>
        /// The resource is not allocated.
        /// </summary>
        [LocalizedDescription("RESOURCEALLOCATIONSTATE_NOTALLOCATED", NameResourceType = typeof(EnumStrings))]
        NotAllocated        = 0,
        /// <summary>
        /// The resource is fully allocated.
        /// </summary>
        [LocalizedDescription("RESOURCEALLOCATIONSTATE_FULLYALLOCATED", NameResourceType = typeof(EnumStrings))]
        FullyAllocated      = 1,
        /// <summary>
        /// The resource is partially allocated.
        /// </summary>
        [LocalizedDescription("RESOURCEALLOCATIONSTATE_PARTIALLYALLOCATED", NameResourceType = typeof(EnumStrings))]
        PartiallyAllocated  = 2
    }
}
