/*
 * Inspects and changes a SQL Server database through SqlClient. ReadDatabaseInfo builds connection
 * strings for the target and for master, checks through master whether the database exists, and
 * for an existing one records whether it has tables and its current revision. The returned
 * DatabaseInfo is then handed to CreateInitialDatabase or UpdateDatabase. CreateInitialDatabase
 * creates the database from master when it was found missing, then runs the create batches.
 * UpdateDatabase applies revision scripts one at a time, re-reading the stored revision before
 * each one to enforce a strict sequence.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using log4net;

namespace Velvenor.Util.DatabaseTool.Library
{
  public class DatabaseToolCore : IDatabaseToolCore
  {
    #region Fields (3) 

    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    private const string MASTER = "MASTER";
    private const string REVISION_TABLE = "Revision";
    private const string REVISION_NUMBER = "RevisionNumber";

    #endregion Fields 

    #region Methods (6) 

    // Public Methods (3) 

    public void CreateInitialDatabase(DatabaseInfo databaseInfo, string[] createScriptContent)
    {
      log.DebugFormat("Creating Database '{0}'", databaseInfo.DatabaseName);

      // Only NotExisting triggers CREATE DATABASE; Unknown, from a failed existence check, goes
      // straight to running the script against the target connection.
      if (databaseInfo.DatabaseState == DatabaseState.NotExisting)
      {
        CreateEmptyDatabase(databaseInfo);
      }

      using (var conn = new SqlConnection(databaseInfo.ConnectionString))
      {
        log.DebugFormat("Connecting '{0}'...", databaseInfo.DatabaseName);
        // Batches run in array order as separate commands with no transaction, so a failing batch
        // leaves earlier ones applied.
        conn.Open();

        // Step 1: Create Database
        foreach(var createCommand in createScriptContent)
          new SqlCommand(createCommand, conn).ExecuteNonQuery();

        log.Debug("Create Script executed.");
      }
    }

    public DatabaseInfo ReadDatabaseInfo(DatabaseConnectionInfo databaseConnectionInfo)
    {
      if (databaseConnectionInfo == null) throw new ArgumentNullException("databaseConnectionInfo");

      // Prepare database info retrieved from database itself
      var returnValue = new DatabaseInfo();
      returnValue.DatabaseName = databaseConnectionInfo.Database;
      // Same server and credentials but catalog MASTER, so the existence check and CREATE DATABASE
      // work even when the target database is absent.
      returnValue.MasterConnectionString = BuildConnectionString(new DatabaseConnectionInfo(databaseConnectionInfo.Server, MASTER, databaseConnectionInfo.User, databaseConnectionInfo.Password));
      returnValue.ConnectionString = BuildConnectionString(databaseConnectionInfo);

      // Step 1: is database existing?
      if (IsDatabaseExisting(returnValue.MasterConnectionString, databaseConnectionInfo.Database) != DatabaseState.NotExisting)
      {
        // Step 2 : Check States of Database
        using (var conn = new SqlConnection(returnValue.ConnectionString))
        {
          log.DebugFormat("Connecting '{0}'...", returnValue.DatabaseName);
          conn.Open();
          // The rows returned for the Tables collection hold the table name in their third column,
          // index 2 below.
          var Tables = conn.GetSchema("Tables");

          // Update that we know if the database is empty
          returnValue.DatabaseIsEmpty = Tables.Rows.Count == 0;

          foreach (DataRow row in Tables.Rows)
          {
            // The match ignores case and schema, so a Revision table under any schema counts.
            if (((string)row[2]).Equals(REVISION_TABLE, StringComparison.CurrentCultureIgnoreCase))
            {
              log.Debug("Revision Table exists");
              returnValue.RevisionTableExists = true;
              break;
            }
          }

          // RevisionNumber stays 0 when no Revision table is found.
          if (returnValue.RevisionTableExists)
          {
            returnValue.RevisionNumber = GetRevisionFromDatabase(conn);
            log.DebugFormat("Current Revision: {0}", returnValue.RevisionNumber);
          }
        }

        // Unknown is handled like Existing: when the existence check failed, opening the target
        // connection above decides, and success marks the database Existing.
        returnValue.DatabaseState = DatabaseState.Existing;
      }
      else
      {
        log.Debug("Database does not exist. No Update possible");
        returnValue.DatabaseIsEmpty = true;
        returnValue.DatabaseState = DatabaseState.NotExisting;
      }

      return returnValue;
    }

    public void UpdateDatabase(DatabaseInfo databaseInfo, uint targetRevisionNumber, DatabaseToolConfiguration config)
    {
      // Where is Database? 
      var matchingRevisions = new List<Revision>();
      // Collects, across all versions, each revision above the stored number and at most the
      // target, in the order of the versions array and each version's listed revisions; example:
      // stored 5 and target 7 pick revisions 6 and 7.
      foreach (var revisionList in config.Versions.Select(v => v.Revisions)) // config revisions of all versions
      {
        matchingRevisions.AddRange(revisionList.Where(r => r.Number > databaseInfo.RevisionNumber && r.Number <= targetRevisionNumber));
      }

      using (var conn = new SqlConnection(databaseInfo.ConnectionString))
      {
        conn.Open();

        foreach (var revision in matchingRevisions)
        {
          // Due to the fact that it might be a VERY long process, we need to make sure that there was no change in between...
          int DatabaseRevisionNumberBeforeUpdate = GetRevisionFromDatabase(conn);

          // Each script must record its own revision, because the next check expects the stored
          // number to have risen by exactly one. Example with stored 5 and revisions 6 and 7:
          // revision 6 runs because 5+1 equals 6. Revision 7 runs only if the table then reads 6;
          // otherwise the Expected/found exception is thrown.
          if (DatabaseRevisionNumberBeforeUpdate + 1 == revision.Number)
          {
            try
            {
              foreach (var sqlCommand in revision.UpdateScriptContent)
                new SqlCommand(sqlCommand, conn).ExecuteNonQuery();
            }
            catch (Exception ex)
            {
              log.Warn("Update failed", ex);
              throw new DatabaseToolException(string.Format("Update failed: Error on updating from Revision {0} to {1}.", DatabaseRevisionNumberBeforeUpdate, revision.Number));
            }
          }
          else
            throw new DatabaseToolException(string.Format("Update failed: Expexted Revision {0}, found Revision {1}", revision.Number - 1, DatabaseRevisionNumberBeforeUpdate));
        }
      }
    }

    // Private Methods (3) 

    private string BuildConnectionString(DatabaseConnectionInfo databaseConnectionInfo)
    {
      var builder = new SqlConnectionStringBuilder();
      builder.DataSource = databaseConnectionInfo.Server;
      builder.InitialCatalog = databaseConnectionInfo.Database;

      // An empty user switches to Windows integrated security, and the password is not used.
      if (!string.IsNullOrEmpty(databaseConnectionInfo.User))
      {
        builder.UserID = databaseConnectionInfo.User;
        builder.Password = databaseConnectionInfo.Password;
      }
      else
      {
        builder.IntegratedSecurity = true;
      }

      return builder.ToString();
    }

    private void CreateEmptyDatabase(DatabaseInfo databaseInfo)
    {
      log.Debug("Create empty Database");
      // Database names cannot be passed as parameters, so QuoteIdentifier brackets the name: My Db
      // becomes [My Db], and any ] inside is doubled.
      var createDB = string.Format("CREATE DATABASE {0}", new SqlCommandBuilder().QuoteIdentifier(databaseInfo.DatabaseName));

      using (var connection = new SqlConnection(databaseInfo.MasterConnectionString))
      {
        connection.Open();

        using (var command = new SqlCommand(createDB, connection))
        {
          command.ExecuteNonQuery();
        }

        connection.Close();
      }

      log.Debug("Empty Database created");
    }

    private int GetRevisionFromDatabase(SqlConnection connection)
    {
      var returnValue = 0;

      // Descending order puts the highest stored revision first; only that first row is read.
      var queryCommand = string.Format("SELECT {0} FROM {1} ORDER BY {0} DESC", REVISION_NUMBER, REVISION_TABLE);

      using (var command = new SqlCommand(queryCommand, connection))
      using (var reader = command.ExecuteReader())
      {
        // Expects at least one row; when Read returns false, GetInt32 throws instead of returning
        // 0.
        reader.Read();
        returnValue = reader.GetInt32(0);
      }

      return returnValue;
    }

    private DatabaseState IsDatabaseExisting(string masterConnectionString, string databaseName)
    {
      log.DebugFormat("Check if Database '{0}' exists.", databaseName);

      var returnValue = DatabaseState.Unknown;
      // When the database is absent, the ELSE branch only prints, so ExecuteScalar yields no
      // value. Convert.ToString turns that into an empty string, which maps to NotExisting.
      var databaseExistsQuery = @"IF EXISTS (SELECT name FROM master.sys.databases WHERE name = @DatabaseName)
                            SELECT 'EXISTS' AS RESULT
                            ELSE
                            PRINT 'DOESNOT EXISTS'";

      try
      {
        using (var conn = new SqlConnection(masterConnectionString))
        {
          conn.Open();

          using (var command = new SqlCommand(databaseExistsQuery, conn))
          {
            command.Parameters.Add("@DatabaseName", SqlDbType.NVarChar).Value = databaseName;

            returnValue = Convert.ToString(command.ExecuteScalar()).Equals("EXISTS") ? DatabaseState.Existing : DatabaseState.NotExisting;

            log.DebugFormat("Database '{0} does {1}exist.", databaseName, (returnValue == DatabaseState.Existing ? string.Empty : "not "));
          }
        }
      }
      catch (Exception ex)
      {
        // Any failure, such as an unreachable server or a rejected login, is only logged and
        // leaves the result Unknown.
        log.Warn("Problem on checking whether Database exists", ex);
      }

      return returnValue;
    }

    #endregion Methods 
  }
}
