/*
 * An exception type that only forwards its optional message and cause to the standard Exception
 * constructors.
 */
using System;

namespace Velvenor.ZenveVik.Management.Sccm
{
    public class SccmException:Exception
    {
        public SccmException()
        {
        }

        public SccmException(string message) : base(message)
        {
        }

        /// <summary>
        /// The causing exception stays available through InnerException.
        /// </summary>
        public SccmException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
