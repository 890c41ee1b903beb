using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Velvenor.ZenveVik.Management.Common
{
    /// <summary>
    /// Exception raised by the ECM Management server, carrying an error code.
    /// </summary>
    [Serializable]
    public class EcmServerException : Exception
    {
        /// <summary>
        /// The error code doubles as the exception message.
        /// </summary>
        public EcmServerException(string errorCode)
            : base(errorCode)
        {
            ErrorCode = errorCode;
        }

        public EcmServerException(string errorCode, string message)
            : base(message)
        {
            ErrorCode = errorCode;
        }

        /// <summary>
        /// Only the inner exception's message is copied; the inner exception itself is not attached
        /// as InnerException.
        /// </summary>
        public EcmServerException(string errorCode, Exception innerException)
            : base(innerException.Message)
        {
            ErrorCode = errorCode;
        }

        public EcmServerException(string errorCode, string message, Exception innerException)
            : base(message, innerException)
        {
            ErrorCode = errorCode;
        }

        protected EcmServerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            ErrorCode = info.GetString("ErrorCode");
        }

        /// <summary>
        /// Gets the error code.
        /// </summary>
        public string ErrorCode { get; private set; }

        /// <summary>
        /// ErrorCode is added to the serialized data and read back by the serialization
        /// constructor.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("ErrorCode", ErrorCode);
        }
    }
}
