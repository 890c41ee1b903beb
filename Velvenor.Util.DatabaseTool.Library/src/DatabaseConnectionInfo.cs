/*
 * Immutable connection parameters that DatabaseToolCore turns into connection strings; server and
 * database are required, while an empty user selects integrated security.
 */
using System;

namespace Velvenor.Util.DatabaseTool.Library
{
  public class DatabaseConnectionInfo
  {
    public string Server
    {
      get;
      private set;
    }

    public string Database
    {
      get;
      private set;
    }

    public string User
    {
      get;
      private set;
    }

    public string Password
    {
      get;
      private set;
    }

    public DatabaseConnectionInfo(string server, string database, string user, string password)
    {
      // Null and empty both fail with ArgumentNullException, so a blank server or database name
      // never reaches a connection string.
      if (string.IsNullOrEmpty(server)) throw new ArgumentNullException("server");
      if (string.IsNullOrEmpty(database)) throw new ArgumentNullException("database");

      Server = server;
      Database = database;
      User = user;
      Password = password;
    }
  }
}
