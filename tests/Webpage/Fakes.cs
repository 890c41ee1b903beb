using System;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace Velvenor.ZenveVik.Tests.Webpage
{
    /// <summary>
    /// An interface whose every call is answered by the given function, so a test can hand the web
    /// console's managers a server that records what it was asked.
    /// </summary>
    internal class Fake<T> : RealProxy
    {
        private readonly Func<IMethodCallMessage, object> answer;

        public Fake(Func<IMethodCallMessage, object> answer) : base(typeof(T))
        {
            this.answer = answer;
        }

        public T Instance
        {
            get { return (T)GetTransparentProxy(); }
        }

        public override IMessage Invoke(IMessage message)
        {
            var call = (IMethodCallMessage)message;
            return new ReturnMessage(answer(call), null, 0, call.LogicalCallContext, call);
        }
    }
}
