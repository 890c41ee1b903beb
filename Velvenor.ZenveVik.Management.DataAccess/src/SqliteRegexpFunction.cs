namespace Velvenor.ZenveVik.Management.DataAccess
{
    using System.Data.SQLite;
    using System.Text.RegularExpressions;

    /// <summary>
    /// SQLite stand-in for the regular-expression matching the v_* access views rely on: SQLite
    /// knows the REGEXP operator but has no function behind it. "value REGEXP pattern" calls this
    /// with the pattern first; matching is .NET-style, case-insensitive and unanchored, as in
    /// DeviceGroupComplianceValidator. A NULL value or pattern gives NULL. Registered by
    /// SqliteCommandInterceptor.
    /// </summary>
    [SQLiteFunction(Name = "REGEXP", Arguments = 2, FuncType = FunctionType.Scalar)]
    public class SqliteRegexpFunction : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            if (args[0] == null || args[0] is System.DBNull || args[1] == null || args[1] is System.DBNull)
                return null;

            return Regex.IsMatch(args[1].ToString(), args[0].ToString(), RegexOptions.IgnoreCase);
        }
    }
}
