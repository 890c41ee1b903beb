/*
 * Checks that the database revision matches the number the running code expects, and throws when
 * it doesn't. Each check opens its own entities context from the stored connection string.
 */
using log4net;
using Velvenor.ZenveVik.Management.DataAccess;
using System;
using System.Linq;
using System.Reflection;

namespace Velvenor.ZenveVik.Management.Core
{
    public class RevisionHandler : IRevisionHandler
    {
        private readonly string dbConnection;

        public RevisionHandler(string dbConnection)
        {
            this.dbConnection = dbConnection;
        }

        public void CheckRevisionNumber(int expectedRevisionNumber)
        {
            try
            {
                Log.Debug("CheckRevisionNumber");
                using (ZenveVikEntities entities = new ZenveVikEntities(this.dbConnection))
                {
                    // An empty Revision table counts as revision 0, so an expected value of 0
                    // passes against an empty table. Otherwise the highest RevisionNumber is
                    // compared; for example, rows 1, 2 and 5 give 5.
                    int currentRevisionNumber = 0;
                    if (entities.Revision.Any())
                    {
                        currentRevisionNumber = entities.Revision.Max(x => x.RevisionNumber);
                    }

                    if (currentRevisionNumber != expectedRevisionNumber)
                    {
                        throw new Exception(string.Format("Invalid RevisionNumber detected, Expected='{0}' Current='{1}'", expectedRevisionNumber, currentRevisionNumber));
                    }
                    Log.DebugFormat("CheckRevisionNumber done, RevisionNumber='{0}'", currentRevisionNumber);
                }
            }
            catch (Exception x)
            {
                Log.Error("CheckRevisionNumber faild", x);
                // The error is logged and then rethrown, so a mismatch reaches the caller instead
                // of being swallowed.
                throw;
            }
        }

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
