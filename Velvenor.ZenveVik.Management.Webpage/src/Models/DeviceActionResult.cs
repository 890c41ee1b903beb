/*
 * Read-only view model of one run of a device action. It holds who ran which command, the timeout,
 * the final state, the exit details and the captured process output. All properties have private
 * setters, so values come only through the constructor. ConvertFromServiceObject converts each
 * output item and maps the state enum from the service result.
 */
using System;
using System.Collections.Generic;
using System.Web;
using ModelDeviceActions = Velvenor.ZenveVik.Management.Common.DeviceActions;
using Resources = Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public class DeviceActionResult
    {
        /// <summary>
        /// Stores every argument as given, including the outputItems collection reference.
        /// </summary>
        public DeviceActionResult(int id, int deviceActionID, int deviceID, string userName, string command, TimeSpan timeout,
            DeviceActionState state, string errorMessage, DateTime? startTime, DateTime? exitTime, int? exitCode, ICollection<ProcessOutputItem> outputItems)
        {
            this.ID = id;
            this.DeviceActionID = deviceActionID;
            this.DeviceID = deviceID;
            this.UserName = userName;
            this.Command = command;
            this.Timeout = timeout;
            this.State = state;
            this.ErrorMessage = errorMessage;
            this.StartTime = startTime;
            this.ExitTime = exitTime;
            this.ExitCode = exitCode;
            this.OutputItems = outputItems;
        }

        /// <summary>
        /// Private setters keep the result fixed after construction. These values describe a
        /// completed or recorded run.
        /// </summary>
        public int ID { get; private set; }
        public int DeviceActionID { get; private set; }
        public int DeviceID { get; private set; }
        public string UserName { get; private set; }
        public string Command { get; private set; }
        public TimeSpan Timeout { get; private set; }
        public DeviceActionState State { get; private set; }
        public string ErrorMessage { get; private set; }

        [Lang.LocalizedDisplayName("START_TIME", NameResourceType = typeof(Resources.NameStrings))]
        public DateTime? StartTime { get; private set; }

        [Lang.LocalizedDisplayName("EXIT_TIME", NameResourceType = typeof(Resources.NameStrings))]
        public DateTime? ExitTime { get; private set; }

        [Lang.LocalizedDisplayName("EXIT_CODE", NameResourceType = typeof(Resources.NameStrings))]
        public int? ExitCode { get; private set; }

        /// <summary>
        /// When built by ConvertFromServiceObject this is never null. It is an empty list if the
        /// service sent no output items.
        /// </summary>
        public ICollection<ProcessOutputItem> OutputItems { get; private set; }

        /// <summary>
        /// First converts the output items, then passes all fields to the constructor. Only State
        /// needs enum mapping; timestamps, exit code and error message are copied as they are.
        /// </summary>
        public static DeviceActionResult ConvertFromServiceObject(ModelDeviceActions.DeviceActionResult result)
        {

            // A list is built even when the service collection is null. Views can then enumerate
            // OutputItems without a null check.
            List<ProcessOutputItem> outputItems = new List<ProcessOutputItem>();
            if (result.OutputItems != null)
            {
                // Items are added in the order the service collection enumerates them, so the
                // output keeps its sequence.
                foreach (var item in result.OutputItems)
                {
                    var outputItem = ProcessOutputItem.ConvertFromServiceObject(item);
                    outputItems.Add(outputItem);
                }
            }

            var resultItem = new DeviceActionResult(result.ID, result.DeviceActionID, result.DeviceID, result.UserName,
                                    result.Command, result.Timeout, EnumConverter.ConvertToWebpageEnum(result.State),
                                    result.ErrorMessage, result.StartTime, result.ExitTime, result.ExitCode, outputItems);

            return resultItem;
        }
    }
}
