/*
 * Result of the existence check; Unknown means the check itself failed.
 */
namespace Velvenor.Util.DatabaseTool.Library
{
  public enum DatabaseState
  {
    Unknown, 
    Existing, 
    NotExisting
  }
}
