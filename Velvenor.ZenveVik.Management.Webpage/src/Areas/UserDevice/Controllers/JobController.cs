/*
 * Serves the job queue pages: Index and Archive render views, while QueueState and the two list
 * actions return JSON built from ZenveVikServer.JobManager. ContinueQueue and PauseQueue start or
 * stop the manager's worker thread pool. Index reads the caller's queue permissions to decide
 * which buttons are enabled and whether pool info and auto refresh are put on the page.
 * GetControllerPermissions ties each action name constant to a permission key, so renaming an
 * action means renaming its constant too.
 */
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Velvenor.ZenveVik.Management.Webpage.Helpers;
using Velvenor.ZenveVik.Management.Webpage.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Web.Mvc;

namespace Velvenor.ZenveVik.Management.Webpage.Areas.UserDevice.Controllers
{
	public class JobController : ZenveVikController
	{
		private const string ActionIndex = "Index";
		private const string ActionArchive = "Archive";
		private const string ActionQueueState = "QueueState";
		private const string ActionListJobs = "ListJobs";
		private const string ActionListArchivedJobs = "ListArchivedJobs";
		private const string ActionContinueQueue = "ContinueQueue";
		private const string ActionPauseQueue = "PauseQueue";

		public ActionResult Index()
		{
			// The explicit cast throws if the current principal is not a ClaimsPrincipal. The
			// boolean picks the Start button state and feeds the auto refresh branch below.
			Boolean allowAdd = PermissionManager.CheckResourceAccess((System.Security.Claims.ClaimsPrincipal)System.Threading.Thread.CurrentPrincipal, "Job_StartQueue");
			ViewBag.StartJobQueueActionState = allowAdd ? PageActionState.Enabled : PageActionState.Inactive;

			Boolean allowRemove = PermissionManager.CheckResourceAccess((System.Security.Claims.ClaimsPrincipal)System.Threading.Thread.CurrentPrincipal, "Job_StopQueue");
			ViewBag.StopJobQueueActionState = allowRemove ? PageActionState.Enabled : PageActionState.Inactive;

			// Pool info is loaded only for a user who may start or stop the queue. With neither
			// permission, the page gets no pool info and auto refresh is off.
			if (allowAdd || allowRemove)
			{
				base.ViewBag.WorkerThreadPoolInfo = ZenveVikServer.JobManager.GetWorkerThreadPoolInfo();
				base.ViewBag.EnableAutoRefresh = true;
			}
			else
			{
				base.ViewBag.EnableAutoRefresh = false;
			}
			return base.View();
		}

		public ActionResult Archive()
		{
			return base.View();
		}

		[HttpPost]
		public ActionResult QueueState()
		{
			var workerThreadPoolInfo = Velvenor.ZenveVik.Management.Webpage.Models.WorkerThreadPoolInfo.ConvertFromServiceObject(ZenveVikServer.JobManager.GetWorkerThreadPoolInfo());
			return base.Json(workerThreadPoolInfo.WorkerThreadPoolState);
		}

		public ActionResult ListJobs([DataSourceRequest] DataSourceRequest request)
		{
			// Select is lazy, so each job is converted while ToDataSourceResult enumerates the
			// full list and applies the grid's paging, sorting and filtering in memory. No
			// JsonRequestBehavior.AllowGet is passed, so MVC refuses this JSON to a GET request.
			var jobs = ZenveVikServer.JobManager.ListJobs().Select(x => Velvenor.ZenveVik.Management.Webpage.Models.Job.ConvertFromServiceObject(x));
			return Json(jobs.ToDataSourceResult(request));
		}

		public ActionResult ListArchivedJobs([DataSourceRequest] DataSourceRequest request)
		{
			var jobs = ZenveVikServer.JobManager.ListArchivedJobs().Select(x => Velvenor.ZenveVik.Management.Webpage.Models.Job.ConvertFromServiceObject(x));
			return Json(jobs.ToDataSourceResult(request));
		}

		public ActionResult ContinueQueue()
		{
			ZenveVikServer.JobManager.StartWorkerThreadPool();
			// A null result makes MVC send an empty response, so the caller gets no pool state
			// back and must call QueueState to see it.
			return null;
		}

		public ActionResult PauseQueue()
		{
			ZenveVikServer.JobManager.StopWorkerThreadPool();
			return null;
		}

		protected override IEnumerable<KeyValuePair<string, string>> GetControllerPermissions()
		{
			return new List<KeyValuePair<string, string>>()
                    {
                         new KeyValuePair<string, string>(ActionIndex, "Job_Index")
                        ,new KeyValuePair<string, string>(ActionListJobs, "Job_Index")
                        ,new KeyValuePair<string, string>(ActionQueueState, "Job_Index")

                        ,new KeyValuePair<string, string>(ActionArchive, "ArchivedJob_Index")
                        ,new KeyValuePair<string, string>(ActionListArchivedJobs, "ArchivedJob_Index")

						,new KeyValuePair<string, string>(ActionContinueQueue, "Job_StartQueue")
						,new KeyValuePair<string, string>(ActionPauseQueue, "Job_StopQueue")
                    };
		}
	}
}
