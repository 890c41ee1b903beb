/*
 * Names an enum data type and lists its allowed string values.
 */
using System.Collections.Generic;

namespace Velvenor.ZenveVik.Management.Core
{
    public struct EnumDataTypeItem
    {
        public string Name { get; set; }
        public IEnumerable<string> EnumValues { get; set; }
    }
}
