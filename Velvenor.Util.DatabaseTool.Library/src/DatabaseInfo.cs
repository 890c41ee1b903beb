/*
 * Mutable result of DatabaseToolCore.ReadDatabaseInfo: the connection strings it built and what it
 * found in the target database. The object is then passed back in to create or update that
 * database.
 */
namespace Velvenor.Util.DatabaseTool.Library
{
  public class DatabaseInfo
  {
    // Database connection strings
    public string ConnectionString 
    {
      get; 
      set; 
    }

    public string MasterConnectionString
    {
      get; 
      set; 
    }

    public bool DatabaseIsEmpty 
    { 
      get; 
      set; 
    }

    public bool RevisionTableExists 
    { 
      get; 
      set; 
    }

    public int RevisionNumber 
    { 
      get; 
      set; 
    }

    public DatabaseState DatabaseState 
    { 
      get; 
      set; 
    }

    public string DatabaseName 
    { 
      get; 
      set; 
    }
  }
}
