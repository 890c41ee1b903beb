/*
 * Exception type that UpdateDatabase throws when the stored revision is out of sequence or an
 * update batch fails.
 */
using System;

namespace Velvenor.Util.DatabaseTool.Library
{
  public class DatabaseToolException : Exception
  {
    #region Constructors (2) 

    public DatabaseToolException(string message)
        : base(message)
    {
    }

    public DatabaseToolException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    #endregion Constructors 
  }
}
