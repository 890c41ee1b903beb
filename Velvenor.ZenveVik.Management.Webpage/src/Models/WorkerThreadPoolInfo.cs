/*
 * Web model of the worker thread pool, holding the number of working threads and the pool state
 * mapped to the webpage enum from the service object.
 */
using System;
using Velvenor.ZenveVik.Management.Common.Jobs;
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
	public class WorkerThreadPoolInfo
	{
		[LocalizedDisplayName("NUMBER_OF_WORKING_THREADS", NameResourceType = typeof(NameStrings))]
		public int NumberOfWorkingThreads { get; set; }

		[LocalizedDisplayName("STATE_WORKER_THREAD_POOL", NameResourceType = typeof(NameStrings))]
		public WorkerThreadPoolState WorkerThreadPoolState { get; set; }

		public static WorkerThreadPoolInfo ConvertFromServiceObject(Common.Jobs.WorkerThreadPoolInfo serviceObj)
		{
			// Null input throws ArgumentNullException instead of producing an empty model.
			if (serviceObj == null)
			{
				throw new ArgumentNullException("The Service Object \"Common.WorkerThreadPoolInfo serviceObj\" can not be null");
			}
			return new WorkerThreadPoolInfo
			{
				NumberOfWorkingThreads = serviceObj.NumberOfWorkingThreads,
				WorkerThreadPoolState = EnumConverter.ConvertToWebpageEnum(serviceObj.WorkerThreadPoolState)
			};
		}
	}
}
