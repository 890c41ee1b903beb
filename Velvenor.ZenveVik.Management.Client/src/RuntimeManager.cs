/*
 * Forwards the version query to an IWcfRuntimeManager proxy as a method-group Func run through
 * ExecuteFunction, which is inherited from AbstractManager.
 */
using System;
using Velvenor.ZenveVik.Management.Common.Runtime;
using Velvenor.ZenveVik.Management.Wcf;

namespace Velvenor.ZenveVik.Management.Client
{
    internal class RuntimeManager : AbstractManager, IRuntimeManager
    {
        private readonly IWcfRuntimeManager manager;

        public RuntimeManager(IWcfRuntimeManager manager)
        {
            this.manager = manager;
        }

        public VersionInfo GetVersionInfo()
        {
            Func<VersionInfo> wcfFunction = manager.GetVersionInfo;
            return ExecuteFunction(wcfFunction);
        }
    }
}
