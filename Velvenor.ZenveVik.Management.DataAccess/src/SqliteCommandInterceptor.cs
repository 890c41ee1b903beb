namespace Velvenor.ZenveVik.Management.DataAccess
{
    using System.Data.Common;
    using System.Data.Entity.Infrastructure.Interception;
    using System.Data.SQLite;
    using System.Reflection;
    using System.Text.RegularExpressions;
    using log4net;

    /// <summary>
    /// Bridges the product's SQL Server dialect to SQLite. Named in the entityFramework/interceptors
    /// section of the configuration file, so EF creates it before the first connection opens: it
    /// registers the REGEXP function (SqliteRegexpFunction) for every SQLite connection, and turns
    /// "TRUNCATE TABLE x", which SQLite lacks, into "DELETE FROM x".
    /// </summary>
    public class SqliteCommandInterceptor : DbCommandInterceptor
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static readonly Regex truncateTable = new Regex(@"^\s*TRUNCATE\s+TABLE\s+", RegexOptions.IgnoreCase);

        static SqliteCommandInterceptor()
        {
            SQLiteFunction.RegisterFunction(typeof(SqliteRegexpFunction));
        }

        public override void NonQueryExecuting(DbCommand command, DbCommandInterceptionContext<int> interceptionContext)
        {
            if (truncateTable.IsMatch(command.CommandText))
            {
                command.CommandText = truncateTable.Replace(command.CommandText, "DELETE FROM ");
                log.DebugFormat("NonQueryExecuting, rewritten to '{0}'", command.CommandText);
            }
        }
    }
}
