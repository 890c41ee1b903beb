using System;

using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.DataAccess;

namespace Velvenor.ZenveVik.Management.Core
{
  /// <summary>
  /// Audit log of user actions. The overloads without a context write at once; the overloads with
  /// one add the record to the caller's context, so it commits with the caller's change.
  /// </summary>
  public interface ILoggerInternal : IDisposable
  {
    bool Enabled { get; set; }

    void LogInfo(string userName, ActionType actionType, int? resourceID = null, object logData = null);

    void LogError(string userName, ActionType actionType, int? resourceID, object logData, string errorMessage);

    void LogInfo(string userName, ActionType actionType, int? resourceID, object logData, ZenveVikEntities context);

    void LogError(string userName, ActionType actionType, int? resourceID, object logData, string errorMessage, ZenveVikEntities context);
  }
}
