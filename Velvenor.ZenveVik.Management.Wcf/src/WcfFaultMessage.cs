using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Wcf
{
    /// <summary>
    /// Fault detail every contract declares; carries the server's error code and message to the
    /// client, which turns them back into an EcmServerException.
    /// </summary>
    [DataContract]
    public class WcfFaultMessage
    {
        public WcfFaultMessage(string errorCode, string message)
        {
            ErrorCode = errorCode;
            Message = message;
        }

        [DataMember]
        public string ErrorCode { get; set; }

        [DataMember]
        public string Message { get; set; }
    }
}
