namespace Velvenor.ZenveVik.Management.Core
{
    using System;
    using Newtonsoft.Json;
    using log4net;
    using Velvenor.ZenveVik.Management.Common;
    using Velvenor.ZenveVik.Management.DataAccess;

    /// <summary>
    /// Logs important events.
    /// </summary>
    public class Logger : Module, ILoggerInternal
    {
        /// <summary>
        /// Log4net logger.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Stores the database connection string.
        /// </summary>
        private readonly string connectionString;

        /// <summary>
        /// Initializes a new instance of the <see cref="Logger"/> class.
        /// </summary>
        /// <param name="connectionString">The database connection string.</param>
        public Logger(string connectionString)
        {
            // The string is kept and a new context is opened per write, so the logger holds no
            // open database connection between calls.
            this.connectionString = connectionString;
        }

        /// <summary>
        /// Logs an event with information.
        /// </summary>
        /// <param name="userName">The user name.</param>
        /// <param name="actionType">The event action type.</param>
        /// <param name="resourceID">The optional event resource ID.</param>
        /// <param name="logData">The optional event data.</param>
        public void LogInfo(string userName, ActionType actionType, int? resourceID, object logData)
        {
            // Goes through WriteUserAction, which saves in its own context and swallows failures,
            // so a broken audit log never fails the caller's action.
            this.WriteUserAction(userName, actionType, actionFailed: false, resourceID: resourceID, logData: logData);
        }

        /// <summary>
        /// Logs an event with error.
        /// </summary>
        /// <param name="userName">The user name.</param>
        /// <param name="actionType">The event action type.</param>
        /// <param name="resourceID">The optional event resource ID.</param>
        /// <param name="logData">The optional event data.</param>
        /// <param name="errorMessage">The error message.</param>
        public void LogError(string userName, ActionType actionType, int? resourceID, object logData, string errorMessage)
        {
            // The error message is stored only when it is non-empty; an empty string is written as
            // null.
            this.WriteUserAction(userName, actionType, actionFailed: true, resourceID: resourceID, logData: logData, errorMessage: errorMessage);
        }

        /// <summary>
        /// This overload supports logging user actions within an existing transaction and won't commit changes itself.
        /// Logs an event with information.
        /// </summary>
        /// <param name="userName">The user name.</param>
        /// <param name="actionType">The event action type.</param>
        /// <param name="resourceID">The optional event resource ID.</param>
        /// <param name="logData">The optional event data.</param>
        /// <param name="context">The existing data context.</param>
        public void LogInfo(string userName, ActionType actionType, int? resourceID, object logData, ZenveVikEntities context)
        {
            // Unlike the self-contained overloads, a missing context is an error here because the
            // record would otherwise be lost silently.
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // Only added to the caller's context; nothing is written until the caller calls
            // SaveChanges, and a rollback of that transaction discards this record too.
            var userAction = CreateUserAction(userName, actionType, actionFailed: false, resourceID: resourceID, logData: logData);
            context.UserAction.Add(userAction);
        }

        /// <summary>
        /// This overload supports logging user actions within an existing transaction and won't commit changes itself.
        /// Logs an event with error.
        /// </summary>
        /// <param name="userName">The user name.</param>
        /// <param name="actionType">The event action type.</param>
        /// <param name="resourceID">The optional event resource ID.</param>
        /// <param name="logData">The optional event data.</param>
        /// <param name="errorMessage">The error message.</param>
        /// <param name="context">The existing data context.</param>
        public void LogError(string userName, ActionType actionType, int? resourceID, object logData, string errorMessage, ZenveVikEntities context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // Failures in the caller's save propagate to the caller, because this overload has no
            // catch of its own.
            var userAction = CreateUserAction(userName, actionType, actionFailed: true, resourceID: resourceID, logData: logData, errorMessage: errorMessage);
            context.UserAction.Add(userAction);
        }

        /// <summary>
        /// Creates a user action.
        /// </summary>
        /// <param name="userName">The user name.</param>
        /// <param name="actionType">The event action type.</param>
        /// <param name="actionFailed">A value indicating whether the event succeeded (<c>false</c>) or failed (<c>true</c>). </param>
        /// <param name="resourceID">The optional event resource ID.</param>
        /// <param name="logData">The optional event data.</param>
        /// <param name="errorMessage">The error message (in case the event failed).</param>
        /// <returns>The new UserAction instance.</returns>
        private static UserAction CreateUserAction(string userName, ActionType actionType, bool actionFailed, int? resourceID, object logData, string errorMessage = null)
        {
            // Get action text.
            string actionText = CreateActionText(actionType, actionFailed);

            // ActionType (e.g. 201 = ID.100 is log data type (DeviceType)) + (1 = Add), ID.100 is log data type (see Common.LogDataType)
            int resourceType = (int)actionType / 100;

            // Logdata as JSON.
            string data = logData != null ? JsonConvert.SerializeObject(logData) : null;

            // Date is taken in UTC, so readers of the table must convert for display. ResourceType
            // is the action type divided by 100 with integer truncation, for example 201 gives 2
            // and 299 also gives 2.
            UserAction userAction = new UserAction
                                        {
                                            Date = DateTime.UtcNow,
                                            UserName = userName,
                                            ActionType = (int)actionType,
                                            ActionFailed = actionFailed,
                                            ActionText = actionText,
                                            ResourceType = resourceType,
                                            ResourceID = resourceID,
                                            Data = data,
                                            ErrorMessage = !string.IsNullOrEmpty(errorMessage) ? errorMessage : null
                                        };

            return userAction;
        }

        /// <summary>
        /// Creates an action text (caption) for a logging item.
        /// </summary>
        /// <param name="actionType">The action type.</param>
        /// <param name="actionFailed">A value indicating whether the event succeeded (<c>false</c>) or failed (<c>true</c>). </param>
        /// <returns>The log text.</returns>
        private static string CreateActionText(ActionType actionType, bool actionFailed)
        {
            // Each known action type maps to a fixed text for success and for failure; changing a
            // text changes what existing readers of the log will see for new rows.
            switch (actionType)
            {
                case ActionType.AddDeviceType:
                    return actionFailed ? "Add DeviceType failed" : "Add DeviceType completed successfully";

                case ActionType.UpdateDeviceType:
                    return actionFailed ? "Update DeviceType failed" : "Update DeviceType completed successfully";

                case ActionType.DeleteDeviceType:
                    return actionFailed ? "Delete DeviceType failed" : "Delete DeviceType completed successfully";

                case ActionType.AddDevice:
                    return actionFailed ? "Add Device failed" : "Add Device completed successfully";

                case ActionType.CopyDevice:
                    return actionFailed ? "Copy Device failed" : "Copy Device completed successfully";

                case ActionType.ReplaceDevice:
                    return actionFailed ? "Replace Device failed" : "Replace Device completed successfully";

                case ActionType.UpdateDevice:
                    return actionFailed ? "Update Device failed" : "Update Device completed successfully";

                case ActionType.DeleteDevice:
                    return actionFailed ? "Delete Device failed" : "Delete Device completed successfully";

                case ActionType.ConfirmStagingState:
                    return actionFailed ? "Confirm StagingState failed" : "Confirm StagingState completed successfully";

                case ActionType.StageDevice:
                    return actionFailed ? "Stage Device failed" : "Stage Device completed successfully";

                case ActionType.SynchronizeDevice:
                    return actionFailed ? "Synchronize Device failed" : "Synchronize Device completed successfully";

                case ActionType.ExecDeviceAction:
                    return actionFailed ? "Execute Device Command failed" : "Execute Device Command completed successfully";

                case ActionType.AddSoftwareCollectionType:
                    return actionFailed ? "Add SoftwareCollectionType failed" : "Add SofwareCollectionType completed successfully";

                case ActionType.UpdateSoftwareCollectionType:
                    return actionFailed ? "Update SoftwareCollectionType failed" : "Update SoftwareCollectionType completed successfully";

                case ActionType.DeleteSoftwareCollectionType:
                    return actionFailed ? "Delete SoftwareCollectionType failed" : "Delete SoftwareCollectionType completed successfully";

                case ActionType.UpdateSoftwareCollections:
                    return actionFailed ? "Update SoftwareCollections failed" : "Update SoftwareCollections completed successfully";

                case ActionType.DeleteSoftwareAssignmentState:
                    return actionFailed ? "Delete SoftwareAssignmentState failed" : "Delete SoftwareAssignmentState completed successfully";

                case ActionType.ResetSoftwareAssignmentState:
                    return actionFailed ? "Reset SoftwareAssignmentState failed" : "Reset SoftwareAssignmentState completed successfully";

                case ActionType.ModifiyDeviceMacGuid:
                    return actionFailed ? "Modify MacAddress and/or SMBiosGuid failed" : "MacAddress and/or SMBiosGuid modified successfully";

                case ActionType.ApplyDeviceConfig:
                    return actionFailed ? "Apply config failed" : "Config applied successfully";

                case ActionType.AddDeviceGroup:
                    return actionFailed ? "Add DeviceGroup failed" : "Add DeviceGroup completed successfully";

                case ActionType.UpdateDeviceGroup:
                    return actionFailed ? "Update DeviceGroup failed" : "Update DeviceGroup completed successfully";

                case ActionType.DeleteDeviceGroup:
                    return actionFailed ? "Delete DeviceGroup failed" : "Delete DeviceGroup completed successfully";

                case ActionType.AddSoftwareCollectionGroup:
                    return actionFailed ? "Add SoftwareCollectionGroup failed" : "Add SoftwareCollectionGroup completed successfully";

                case ActionType.UpdateSoftwareCollectionGroup:
                    return actionFailed ? "Update SoftwareCollectionGroup failed" : "Update SoftwareCollectionGroup completed successfully";

                case ActionType.DeleteSoftwareCollectionGroup:
                    return actionFailed ? "Delete SoftwareCollectionGroup failed" : "Delete SoftwareCollectionGroup completed successfully";

                case ActionType.AddRole:
                    return actionFailed ? "Add Role failed" : "Add Role completed successfully";

                case ActionType.UpdateRole:
                    return actionFailed ? "Update Role failed" : "Update Role completed successfully";

                case ActionType.DeleteRole:
                    return actionFailed ? "Delete Role failed" : "Delete Role completed successfully";

                case ActionType.AddProfile:
                    return actionFailed ? "Add Profile failed" : "Add Profile completed successfully";

                case ActionType.UpdateProfile:
                    return actionFailed ? "Update Profile failed" : "Update Profile completed successfully";

                case ActionType.DeleteProfile:
                    return actionFailed ? "Delete Profile failed" : "Delete Profile completed successfully";

                case ActionType.StartJobQueue:
                    return actionFailed ? "Start JobQueue failed" : "JobQueue started successfully";

                case ActionType.StopJobQueue:
                    return actionFailed ? "Stop JobQueue failed" : "JobQueue stopped successfully";

                // Action types without a case still get a row, with a text such as
                // "ActionType='X', ActionFailed='True'", so adding an enum member never breaks
                // logging.
                default:
                    return string.Format("ActionType='{0}', ActionFailed='{1}'", actionType, actionFailed);
            }
        }

        /// <summary>
        /// Writes a record to the user action table.
        /// </summary>
        /// <param name="userName">The user name.</param>
        /// <param name="actionType">The event action type.</param>
        /// <param name="actionFailed">A value indicating whether the event succeeded (<c>false</c>) or failed (<c>true</c>). </param>
        /// <param name="resourceID">The optional event resource ID.</param>
        /// <param name="logData">The optional event data.</param>
        /// <param name="errorMessage">The error message (in case the event failed).</param>
        private void WriteUserAction(string userName, ActionType actionType, bool actionFailed, int? resourceID, object logData, string errorMessage = null)
        {
            // Any failure, including connection and serialization errors, is only written to
            // log4net, so callers cannot tell whether the audit row was saved.
            try
            {
                using (var context = new ZenveVikEntities(this.connectionString))
                {
                    UserAction userAction = CreateUserAction(userName, actionType, actionFailed, resourceID, logData, errorMessage);

                    // Write UserAction to database.
                    context.UserAction.Add(userAction);
                    context.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                Log.Error("Write UserAction failed", ex);
            }
        }
    }
}
