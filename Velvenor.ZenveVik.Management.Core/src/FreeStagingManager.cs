/*
 * Provides a staging manager that reports no staging progress. The summary state is always None.
 * Per-device state info carries only the entity's ID, with every time, message and task sequence
 * field empty and ConfirmedManually false. Construction passes every setting straight to
 * StagingManager.
 */
using Velvenor.ZenveVik.Management.Common.Staging;
using Velvenor.ZenveVik.Management.DataAccess;
using Velvenor.ZenveVik.Management.Sccm;
using System;

namespace Velvenor.ZenveVik.Management.Core
{
	public class FreeStagingManager : StagingManager
	{

		public FreeStagingManager(string dbConnection, StagingManagerConfig stagingManagerConfig, IDeviceEnvironment deviceEnvironment, ISccmProxy sccmProxy, ILoggerInternal logger, TimeSpan timeoutDeviceCommand) : base(dbConnection, stagingManagerConfig, deviceEnvironment, sccmProxy, logger, timeoutDeviceCommand) { }
		/// <summary>
		/// errorClass and state are ignored, so every input gives None.
		/// </summary>
		protected override StagingSummaryState DoCreateStagingSummaryState(int? errorClass, int state)
		{
			return StagingSummaryState.None;
		}

		protected override StagingStateInfo DoCreateStagingStateInfo(DataAccess.StagingState entity)
		{
			return new StagingStateInfo
			{
				DeviceID = entity.ID,
				State = StagingSummaryState.None,
				ErrorMessage = null,
				ErrorArgument = null,
				ReadyToStageTime = null,
				SequenceStartTime = null,
                LatestMessageTime = null,
                TaskSequenceName = null,
                TaskSequenceID = null,
                ConfirmedManually = false
			};
		}
	}
}
