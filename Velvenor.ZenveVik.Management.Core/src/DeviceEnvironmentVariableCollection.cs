/*
 * Holds the list of device environment variables returned by DeviceEnvironment and lets callers
 * append the user name, delete-object flag and PXE-clear flag after creation. Variables returns
 * the same list, so later additions show through it.
 */
using System.Collections.Generic;

namespace Velvenor.ZenveVik.Management.Core
{
    public class DeviceEnvironmentVariableCollection
    {
        private readonly List<DeviceEnvironmentVariable> variables;

        #region Constructor

        public DeviceEnvironmentVariableCollection()
        {
            variables = new List<DeviceEnvironmentVariable>();
        }

        public DeviceEnvironmentVariableCollection(List<DeviceEnvironmentVariable> variables)
        {
            // A null list becomes empty, so the Add methods always have a list. A given list is
            // kept as is, so additions also appear in the caller's list.
            this.variables = variables ?? new List<DeviceEnvironmentVariable>();
        }

        #endregion

        #region Properties

        public IEnumerable<DeviceEnvironmentVariable> Variables
        {
            get { return variables; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Appended at the end without a prefix. A second call adds a duplicate name, and Expand
        /// then uses the first one.
        /// </summary>
        public void AddUserName(string userName)
        {
            var variable = new DeviceEnvironmentVariable { Name = DeviceEnvironment.ZENVEVIK_USER_NAME, Value = userName };
            variables.Add(variable);
        }

        public void AddDeleteSccmObject(bool deleteSccmObject)
        {
            // Boolean ToString yields "True" or "False".
            var variable = new DeviceEnvironmentVariable { Name = DeviceEnvironment.DELETE_SCCM_OBJECT, Value = deleteSccmObject.ToString() };
            variables.Add(variable);
        }

        /// <summary>
        /// Appended unprefixed like the other flags, with "True" or "False" as its value.
        /// </summary>
        public void AddClearPxe(bool clearPxe)
        {
            var variable = new DeviceEnvironmentVariable { Name = DeviceEnvironment.CLEAR_PXE, Value = clearPxe.ToString() };
            variables.Add(variable);
        }

        #endregion
    }
}
