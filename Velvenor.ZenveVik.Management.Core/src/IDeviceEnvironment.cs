using System;
using System.Collections.Generic;

using Velvenor.ZenveVik.Management.DataAccess;

namespace Velvenor.ZenveVik.Management.Core
{
  /// <summary>
  /// Builds the variables a device command can use and expands them in a command line.
  /// </summary>
  public interface IDeviceEnvironment
  {
    DeviceEnvironmentVariableCollection CreateEnvironmentVariables(ZenveVikEntities context, int deviceID, string prefixEnvironmentVariable = "");

    IEnumerable<DeviceEnvironmentVariable> CreateDeviceStagingEnvironmentVariables(DataAccess.StagingState stagingState);

    String Expand(IEnumerable<DeviceEnvironmentVariable> variables, String value, bool expandSystemEnvironmentVariables = true);
  }
}
