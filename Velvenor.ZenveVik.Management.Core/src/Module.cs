/*
 * Tracks a module's on/off state and passes real changes to hooks that subclasses override. When
 * disabling, a failure in DoSetEnabled is logged and ignored. When enabling, a failure propagates
 * and leaves the module disabled. Update enables the module before DoUpdate runs, and Dispose
 * disables it before DoDispose runs.
 */
using System;
using System.Reflection;
using log4net;

namespace Velvenor.ZenveVik.Management.Core
{
    public abstract class Module : IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private bool enabled;

        protected Module()
        {
            enabled = false;
        }

        ~Module()
        {
            Dispose(false);
        }

        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                if(value)
                {
                    if(!enabled)
                        DoSetEnabled(true);
                }
                else if(enabled) 
                {
                    try
                    {
                        DoSetEnabled(false);
                    }
                    catch(Exception e)
                    {
                        Log.Warn("Unexpected Exception occurred while enabling Module", e);
                    }
                }

                // This line runs even when disabling threw, so the module then counts as disabled.
                enabled = value;
            }
        }

        public void Update()
        {
            Enabled = true;
            DoUpdate();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void DoSetEnabled(bool enabled) {}
        protected virtual void DoUpdate() {}
        protected virtual void DoDispose() {}

        /// <summary>
        /// The finalizer passes false, so nothing runs there. Only an explicit Dispose disables the
        /// module and calls DoDispose.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if(disposing)
            {
                Enabled = false;
                DoDispose();
            }
        }
    }
}
