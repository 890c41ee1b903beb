/*
 * Every client manager derives from this base, which runs a call on a WCF service proxy and turns
 * whatever it throws into an EcmServerException with a string error code. The generic form returns
 * the call's result, and the void form exists because an Action gives nothing back. Callers
 * therefore see only one exception type and branch on its code.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Security;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Wcf;

namespace Velvenor.ZenveVik.Management.Client
{
    internal abstract class AbstractManager
    {
        protected AbstractManager()
        {
        }

        /// <summary>
        /// The order of the catch clauses matters. The fault, access-denied, negotiation and
        /// message-security exceptions all derive from CommunicationException, so each must come
        /// before it. The compiler rejects a catch that an earlier one already covers. An
        /// EcmServerException thrown from one catch is not caught by the later catch (Exception) of
        /// the same try, so it leaves the method without being wrapped again.
        /// </summary>
        protected T ExecuteFunction<T>(Func<T> function)
        {
            try
            {
                return function();
            }
            catch (FaultException<WcfFaultMessage> exception)
            {
                // A typed fault already carries the server's own error code and message, so these
                // are copied as they are. The WCF exception is not attached here, unlike the
                // branches below.
                throw new EcmServerException(exception.Detail.ErrorCode, exception.Detail.Message);
            }
            catch (SecurityAccessDeniedException exception)
            {
                throw new EcmServerException("ACCESS_DENIED", exception);
            }
            catch (SecurityNegotiationException exception)
            {
                throw new EcmServerException("SECURITY_ERROR", exception);
            }
            catch (MessageSecurityException exception)
            {
                throw new EcmServerException("SECURITY_ERROR", exception);
            }
            catch (CommunicationException exception)
            {
                throw new EcmServerException("COMMUNICATION_ERROR", exception);
            }
            catch (Exception exception)
            {
                throw new EcmServerException("UNKNOWN_ERROR", exception);
            }
        }

        /// <summary>
        /// Uses the same mapping as ExecuteFunction, but for calls that return nothing.
        /// </summary>
        protected void ExecuteAction(Action action)
        {
            try
            {
                action();
            }
            catch (FaultException<WcfFaultMessage> exception)
            {
                throw new EcmServerException(exception.Detail.ErrorCode, exception.Detail.Message);
            }
            catch (SecurityAccessDeniedException exception)
            {
                throw new EcmServerException("ACCESS_DENIED", exception);
            }
            catch (SecurityNegotiationException exception)
            {
                throw new EcmServerException("SECURITY_ERROR", exception);
            }
            catch (MessageSecurityException exception)
            {
                throw new EcmServerException("SECURITY_ERROR", exception);
            }
            catch (CommunicationException exception)
            {
                throw new EcmServerException("COMMUNICATION_ERROR", exception);
            }
            catch (Exception exception)
            {
                throw new EcmServerException("UNKNOWN_ERROR", exception);
            }
        }
    }
}
