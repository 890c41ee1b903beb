namespace Velvenor.ZenveVik.Management.Core
{
  public interface IDBManagerConfigReader
  {
    /// <summary>
    /// Returns the DB manager configuration as one object.
    /// </summary>
    DBManagerConfig Read();
  }
}
