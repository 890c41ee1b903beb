/*
 * Contract for inspecting a database, creating it from the create batches, and applying revision
 * batches up to a target number.
 */
namespace Velvenor.Util.DatabaseTool.Library
{
    public interface IDatabaseToolCore
    {
        DatabaseInfo ReadDatabaseInfo(DatabaseConnectionInfo databaseConnectionInfo);
        void CreateInitialDatabase(DatabaseInfo databaseInfo, string[] createScriptContent);
        void UpdateDatabase(DatabaseInfo databaseInfo, uint targetRevisionNumber, DatabaseToolConfiguration config);
    }
}
