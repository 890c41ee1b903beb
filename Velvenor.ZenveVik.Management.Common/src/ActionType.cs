/*
 * Lists the actions that are sent to the audit log, each with a fixed number. AuditLogEntry stores
 * the action as a plain int, so these numbers, not the names, are what an entry carries.
 */
namespace Velvenor.ZenveVik.Management.Common
{
	/// <summary>
	/// Перечень совершенных действий для последующей отправки в аудит.
	/// </summary>
	public enum ActionType
	{
		AddDeviceType = 100,
		UpdateDeviceType = 101,
		DeleteDeviceType = 102,
		AddDevice = 200,
		CopyDevice = 201,
		ReplaceDevice = 202,
		UpdateDevice = 203,
		DeleteDevice = 204,
		ConfirmStagingState = 205,
		StageDevice = 206,
		SynchronizeDevice = 207,
		ExecDeviceAction = 208,
		UpdateSoftwareCollections = 209,
		DeleteSoftwareAssignmentState = 210,
		ResetSoftwareAssignmentState = 211,
		ModifiyDeviceMacGuid = 212,
		ApplyDeviceConfig = 213,
		AddSoftwareCollectionType = 300,
		UpdateSoftwareCollectionType = 301,
		DeleteSoftwareCollectionType = 302,
		AddDeviceGroup = 400,
		UpdateDeviceGroup = 401,
		DeleteDeviceGroup = 402,
		/// <summary>
		/// User group actions share the 400 range with device groups, but they start at 420 so they
		/// form their own sub-block.
		/// </summary>
		AddUserGroup = 420,
		UpdateUserGroup = 421,
		DeleteUserGroup = 422,
		AddSoftwareCollectionGroup = 500,
		UpdateSoftwareCollectionGroup = 501,
		DeleteSoftwareCollectionGroup = 502,
		AddRole = 600,
		UpdateRole = 601,
		DeleteRole = 602,
		AddProfile = 700,
		UpdateProfile = 701,
		DeleteProfile = 702,
		StartJobQueue = 800,
        StopJobQueue = 801,
    }
}
