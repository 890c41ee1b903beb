using System;
using Velvenor.ZenveVik.Management.Common.Software;

namespace Velvenor.ZenveVik.Management.Core
{
    /// <summary>
    /// Maps the SCCM exit code class of a deployment type to an exit code type.
    /// </summary>
    public static class ExitCodeTypeConverter
    {
        /// <summary>
        /// The class name is matched ignoring case, for example "FastRetry". A missing or unknown
        /// name, or a number, gives Unknown.
        /// </summary>
        public static ExitCodeType GetExitCodeType(string exitCodeDTType)
        {
            ExitCodeType exitCodeType;
            if (!string.IsNullOrEmpty(exitCodeDTType)
                && !char.IsDigit(exitCodeDTType[0])
                && Enum.TryParse(exitCodeDTType, true, out exitCodeType))
            {
                return exitCodeType;
            }

            return ExitCodeType.Unknown;
        }
    }
}
