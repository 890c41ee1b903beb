/*
 * Snapshot of one device's import step from the server. The private constructor and private
 * setters leave ConvertFromServiceObject as the only way to build or fill one, and it maps both
 * action enums through EnumConverter.
 */
using System;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    /// <summary>
    /// Progress and outcome of importing one device.
    /// </summary>
    public class ImportDeviceResult
    {
        private ImportDeviceResult()
        {
        }

        public int DeviceID { get; private set; }

        public string DeviceName { get; private set; }

        public ImportDeviceAction ImportDeviceAction { get; private set; }

        public ImportDeviceActionState ImportDeviceActionState { get; private set; }

        public string Message { get; private set; }

        /// <summary>
        /// Copied as is from the service; the nullable type lets a step report no completion time,
        /// and this class passes that on unchanged.
        /// </summary>
        public DateTime? CompletedTime { get; private set; }

        public static ImportDeviceResult ConvertFromServiceObject(Common.DeviceImporting.ImportDeviceResult importDeviceResult)
        {
            return new ImportDeviceResult
            {
                DeviceID = importDeviceResult.DeviceID,
                DeviceName = importDeviceResult.DeviceName,
                ImportDeviceAction = EnumConverter.ConvertToWebpageEnum(importDeviceResult.ImportDeviceAction),
                ImportDeviceActionState = EnumConverter.ConvertToWebpageEnum(importDeviceResult.ImportDeviceActionState),
                Message = importDeviceResult.Message,
                CompletedTime = importDeviceResult.CompletedTime
            };
        }
    }
}
