namespace Velvenor.ZenveVik.Management.Core
{
    /// <summary>
    /// Immutable settings for the DB manager; ToString is used for the debug log.
    /// </summary>
    public class DBManagerConfig
    {
        public DBManagerConfig(bool refreshAllSystemCollection)
        {
            RefreshAllSystemCollection = refreshAllSystemCollection;
        }

        public bool RefreshAllSystemCollection { get; private set; }

        public override string ToString()
        {
            return string.Format("RefreshAllSystemCollection='{0}'", RefreshAllSystemCollection);
        }
    }
}
