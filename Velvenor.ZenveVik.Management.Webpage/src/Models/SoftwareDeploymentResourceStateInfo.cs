/*
 * Read-only per-resource summary from the service. ConvertFromServiceObject copies the refresh
 * time, the five state counts and the free-version flag, and maps the summary State through
 * EnumConverter.
 */
using System;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    /// <summary>
    /// Counts of the deployments on a device or user by state, with their summary state.
    /// </summary>
    public class SoftwareDeploymentResourceStateInfo
    {
        private SoftwareDeploymentResourceStateInfo()
        {
        }

        /// <summary>
        /// Not nullable, unlike the time fields of the other deployment models, so it always holds
        /// a value.
        /// </summary>
        public DateTime RefreshTime { get; private set; }

        public int NumSuccess { get; private set; }

        public int NumInProgress { get; private set; }

        public int NumError { get; private set; }

        public int NumUnknown { get; private set; }

        public int NumReqNotMet { get; private set; }

        public bool IsFreeVersionState { get; private set; }

        /// <summary>
        /// Taken from the service as is; nothing here recomputes it from the counts or checks the
        /// counts against it.
        /// </summary>
        public SoftwareState State { get; private set; }

        public static SoftwareDeploymentResourceStateInfo ConvertFromServiceObject(Common.Software.SoftwareDeploymentSummaryState serviceObject)
        {
            return new SoftwareDeploymentResourceStateInfo
            {
                RefreshTime = serviceObject.RefreshTime,
                NumSuccess = serviceObject.NumSuccess,
                NumInProgress = serviceObject.NumInProgress,
                NumError = serviceObject.NumError,
                NumUnknown = serviceObject.NumUnknown,
                NumReqNotMet = serviceObject.NumReqNotMet,
                IsFreeVersionState = serviceObject.IsFreeVersionState,
                State = EnumConverter.ConvertToWebpageEnum(serviceObject.State)
            };
        }
    }
}
