/*
 * Manages profiles: index and details pages, a Kendo grid list, create and edit forms, a delete
 * dialog and a summary tree, plus lookups for roles, device groups and Active Directory groups.
 * Reads and writes go through ProfileManager, DeviceGroupManager and ActiveDirectoryHelper, with
 * ZenveVikServer passed in. The POST forms of Create and Edit both go through Save, so they return
 * the same kind of JSON result. GetControllerPermissions lists the permission keys for each action
 * by its name constant, so a new action needs a constant and its pairs there.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.Mvc;
using Kendo.Mvc.UI;
using Velvenor.ZenveVik.Management.Webpage.Helpers;
using System.Threading;
using System.Security.Claims;
using System.Web.UI.WebControls;
using Velvenor.ZenveVik.Management.Webpage.Models.Managers;
using Velvenor.ZenveVik.Management.Webpage.Models.ViewModels;
using Kendo.Mvc.Extensions;
using Velvenor.ZenveVik.Management.Webpage.Models;
using Velvenor.ZenveVik.Management.Lang.Resources;
using Velvenor.ActiveDirectory;

namespace Velvenor.ZenveVik.Management.Webpage.Areas.UserDevice.Controllers
{
	/// <summary>
	/// Responses are never stored and have zero cache duration, so each request, whatever its
	/// parameters, reaches the action and sees current profile data.
	/// </summary>
	[OutputCache(NoStore = true, Duration = 0, VaryByParam = "*")]
	public class ProfileController : ZenveVikController
	{
		/// <summary>
		/// Public, unlike the other name constants, so code outside this class can refer to this
		/// controller by name.
		/// </summary>
		public const String ControllerName = "Profile";
		private const String ActionProfileIndex = "Index";
		private const String ActionProfileListProfiles = "ListProfiles";
		private const String ActionProfileSummary = "Summary";
		private const String ActionProfileCreate = "Create";
		private const String ActionProfileListRoleInfos = "ListRoleInfos";
		private const String ActionProfileListDeviceGroupInfos = "ListDeviceGroupInfos";
		private const String ActionProfileInitDelete = "InitDelete";
		private const String ActionProfileDelete = "Delete";
		private const String ActionProfileEdit = "Edit";
		private const String ActionProfileDetails = "Details";
		private const String ActionCheckActiveDirectoryGroupName = "CheckActiveDirectoryGroupName";
		private const String ActionFindActiveDirectoryGroups = "FindActiveDirectoryGroups";

		//---------------------------------------------------------------------
		public ActionResult CheckActiveDirectoryGroupName(string groupName)
		{
			// Json is called without JsonRequestBehavior.AllowGet and the action has no HttpPost
			// attribute, so MVC throws on a GET request and callers have to POST the group name.
			Velvenor.ActiveDirectory.Group result = ActiveDirectoryHelper.CheckGroupName(groupName);
			return Json(result);
		}

		//---------------------------------------------------------------------
		public ActionResult FindActiveDirectoryGroups([DataSourceRequest] DataSourceRequest request, string searchString)
		{
			// The helper's result goes through ToDataSourceResult, which pages, sorts and filters
			// it in memory according to the Kendo request.
			var result = ActiveDirectoryHelper.FindGroups(searchString, 1000);
			return Json(result.ToDataSourceResult(request));
		}

		//---------------------------------------------------------------------
		public ActionResult Index()
		{
			// Only the Add button depends on a permission here: with Profile_Add its state is
			// Active, otherwise Inactive. The cast throws if the principal is not a
			// ClaimsPrincipal.
			Boolean allowAdd = PermissionManager.CheckResourceAccess((System.Security.Claims.ClaimsPrincipal)System.Threading.Thread.CurrentPrincipal, "Profile_Add");
			ViewBag.AddProfileActionState = allowAdd ? PageActionState.Active : PageActionState.Inactive;

			return base.View();
		}

		//---------------------------------------------------------------------
		public ActionResult Details(int id)
		{
			// Loads the profile by id and passes it to the Details view; Edit's GET form loads it
			// the same way.
			var profile = ProfileManager.GetProfile(id, ZenveVikServer);
			return View(profile);
		}

		//---------------------------------------------------------------------
		public ActionResult ListProfiles([DataSourceRequest] DataSourceRequest request)
		{
			var profileModels = ProfileManager.ListProfileInfos(ZenveVikServer);
			return Json(profileModels.ToDataSourceResult(request));
		}

		//---------------------------------------------------------------------
		public ActionResult Create()
		{
			// Defaults for a new profile: double acknowledge on, staging warning at 5, and both
			// software assignment warnings at 10. The limits themselves are not set here.
			Profile profile = new Profile() {
				StagingDoubleAcknowledge = true,
				StagingLimitWarning = 5,
				SWAssignmentDeviceLimitWarning = 10,
				SWAssignmentUserLimitWarning = 10
			};

		   // Returned as a partial view, without a layout.
		   return PartialView(profile);
		}

		//---------------------------------------------------------------------
		[HttpPost]
		public ActionResult Create(Profile profile)
		{
			return Save(profile);
		}

		//---------------------------------------------------------------------
		[HttpPost]
		public ActionResult Summary(Profile profile)
		{
			// Builds a tree from the posted, not yet saved profile. A General node is always added
			// first, then Limitations, device groups, user groups and software collection groups,
			// each only when present and always in that order.
			List<TreeViewItemModel> summaryItems = new List<TreeViewItemModel>();

			TreeViewItemModel profileGeneralItem = new TreeViewItemModel();
			profileGeneralItem.Text = GuiStrings.GENERAL;
			profileGeneralItem.Items = new List<TreeViewItemModel>();
			summaryItems.Add(profileGeneralItem);

			TreeViewItemModel nameItem = new TreeViewItemModel();
			nameItem.Text = String.Format("{0}: {1}", NameStrings.NAME, profile.Name);
			profileGeneralItem.Items.Add(nameItem);

			TreeViewItemModel descriptionItem = new TreeViewItemModel();
			descriptionItem.Text = String.Format("{0}: {1}", NameStrings.DESCRIPTION, profile.Description);
			profileGeneralItem.Items.Add(descriptionItem);

			TreeViewItemModel activeDirectoryGroupItem = new TreeViewItemModel();
			activeDirectoryGroupItem.Text = String.Format("{0}: {1}", NameStrings.ADGROUP, profile.ActiveDirectoryGroup);
			profileGeneralItem.Items.Add(activeDirectoryGroupItem);

			TreeViewItemModel roleItem = new TreeViewItemModel();
			// Role must be non-null here, or reading Role.Name throws NullReferenceException
			// before any view is returned.
			roleItem.Text = String.Format("{0}: {1}", NameStrings.ROLE_NAME, profile.Role.Name);
			profileGeneralItem.Items.Add(roleItem);

			// Limitations appear only when IsOneLimitationSet is true. Inside, each line is added
			// only for a true flag or a non-null value. For example, with StagingLimit null and
			// StagingLimitWarning 5, only the warning line ending in ": 5" is shown.
			if (profile.IsOneLimitationSet)
			{
				TreeViewItemModel limitationItem = new TreeViewItemModel();
				limitationItem.Text = GuiStrings.LIMITATIONS;
				limitationItem.Items = new List<TreeViewItemModel>();

				if (profile.StagingDoubleAcknowledge)
				{
					TreeViewItemModel stagingDoubleAcknowledgeItem = new TreeViewItemModel();
					stagingDoubleAcknowledgeItem.Text = NameStrings.STAGING_DOUBLE_ACKNOWLEDGE;
					limitationItem.Items.Add(stagingDoubleAcknowledgeItem);
				}

				if (profile.StagingLimit != null)
				{
					TreeViewItemModel stagingLimitItem = new TreeViewItemModel();
					stagingLimitItem.Text = String.Format("{0}: {1}", NameStrings.STAGING_LIMIT, profile.StagingLimit);
					limitationItem.Items.Add(stagingLimitItem);
				}

				if (profile.StagingLimitWarning != null)
				{
					TreeViewItemModel stagingLimitWarningItem = new TreeViewItemModel();
					stagingLimitWarningItem.Text = String.Format("{0}: {1}", NameStrings.STAGING_LIMIT_WARNING, profile.StagingLimitWarning);
					limitationItem.Items.Add(stagingLimitWarningItem);
				}

				if (profile.SWAssignmentDeviceLimit != null)
				{
					TreeViewItemModel SWAssignmentDeviceLimitItem = new TreeViewItemModel();
					SWAssignmentDeviceLimitItem.Text = String.Format("{0}: {1}", NameStrings.SWASSIGNMENT_DEVICELIMIT, profile.SWAssignmentDeviceLimit);
					limitationItem.Items.Add(SWAssignmentDeviceLimitItem);
				}

				if (profile.SWAssignmentDeviceLimitWarning != null)
				{
					TreeViewItemModel SWAssignmentDeviceLimitWarningItem = new TreeViewItemModel();
					SWAssignmentDeviceLimitWarningItem.Text = String.Format("{0}: {1}", NameStrings.SWASSIGNMENT_DEVICELIMIT_WARNING, profile.SWAssignmentDeviceLimitWarning);
					limitationItem.Items.Add(SWAssignmentDeviceLimitWarningItem);
				}

				if (profile.SWAssignmentUserLimit != null)
				{
					TreeViewItemModel SWAssignmentUserLimitItem = new TreeViewItemModel();
					SWAssignmentUserLimitItem.Text = String.Format("{0}: {1}", NameStrings.SWASSIGNMENT_USERLIMIT, profile.SWAssignmentUserLimit);
					limitationItem.Items.Add(SWAssignmentUserLimitItem);
				}

				if (profile.SWAssignmentUserLimitWarning != null)
				{
					TreeViewItemModel SWAssignmentUserLimitWarningItem = new TreeViewItemModel();
					SWAssignmentUserLimitWarningItem.Text = String.Format("{0}: {1}", NameStrings.SWASSIGNMENT_USERLIMIT_WARNING, profile.SWAssignmentUserLimitWarning);
					limitationItem.Items.Add(SWAssignmentUserLimitWarningItem);
				}

				summaryItems.Add(limitationItem);
			}

			// A null collection skips the node entirely, but an empty one still adds the heading
			// with no children.
			if (profile.DeviceGroups != null)
			{
				TreeViewItemModel deviceGroupItem = new TreeViewItemModel();
				deviceGroupItem.Text = GuiStrings.DEVICEGROUPS;
				deviceGroupItem.Items = new List<TreeViewItemModel>();

				foreach (var deviceGroup in profile.DeviceGroups)
				{
					TreeViewItemModel deviceGroupItem2 = new TreeViewItemModel();
					deviceGroupItem2.Text = deviceGroup.Name;
					deviceGroupItem.Items.Add(deviceGroupItem2);
				}

				summaryItems.Add(deviceGroupItem);
			}

			if (profile.UserGroups != null)
			{
				TreeViewItemModel userGroupItem = new TreeViewItemModel();
				userGroupItem.Text = GuiStrings.USER_GROUPS;
				userGroupItem.Items = new List<TreeViewItemModel>();

				foreach (var userGroup in profile.UserGroups)
				{
					TreeViewItemModel userGroupItem2 = new TreeViewItemModel();
					userGroupItem2.Text = userGroup.Name;
					userGroupItem.Items.Add(userGroupItem2);
				}

				summaryItems.Add(userGroupItem);
			}

			if (profile.SoftwareCollectionGroups != null)
			{
				TreeViewItemModel softwareCollectionGroupItem = new TreeViewItemModel();
				softwareCollectionGroupItem.Text = Velvenor.ZenveVik.Management.Lang.Resources.GuiStrings.SOFTWARE_COLLECTION_GROUPS;
				softwareCollectionGroupItem.Items = new List<TreeViewItemModel>();

				foreach (var swCollectionGroup in profile.SoftwareCollectionGroups)
				{
					TreeViewItemModel swCollectionGroupItem2 = new TreeViewItemModel();
					swCollectionGroupItem2.Text = swCollectionGroup.Name;
					softwareCollectionGroupItem.Items.Add(swCollectionGroupItem2);
				}

				summaryItems.Add(softwareCollectionGroupItem);
			}

			return PartialView(summaryItems);
		}

		//---------------------------------------------------------------------
		public ActionResult ListRoleInfos()
		{
			// AllowGet lets this list, and the device group list below, be fetched with plain GET
			// requests, unlike the grid and Active Directory actions.
			var roleInfos = ProfileManager.ListRoleInfos(ZenveVikServer);
			return Json(roleInfos, JsonRequestBehavior.AllowGet);
		}

		//---------------------------------------------------------------------
		public ActionResult ListDeviceGroupInfos()
		{
			var deviceGroups = DeviceGroupManager.ListDeviceGroups(ZenveVikServer);
			return Json(deviceGroups, JsonRequestBehavior.AllowGet);
		}

		//---------------------------------------------------------------------
		public ActionResult InitDelete(int id, String profileName )
		{
			// The dialog id includes the profile id, so id 7 gives deleteprofile7 and each
			// profile's delete dialog gets its own id.
			ViewBag.DialogID = "deleteprofile" + id.ToString();			
			var profile = ProfileManager.GetProfile(id, ZenveVikServer);			
			// The confirmation dialog uses the Delete view, while the POST Delete action returns
			// JSON instead of a view.
			return View(ActionProfileDelete, profile);
		}

		//---------------------------------------------------------------------
		[HttpPost]
		public ActionResult Delete(int id, String profileName)
		{
			// Both id and name go to DeleteProfile, and the resulting view model is returned as
			// JSON whatever its outcome.
			RequestResultViewModel result = ProfileManager.DeleteProfile(id, profileName, ZenveVikServer);
			return Json(result, JsonRequestBehavior.AllowGet);
		}

		//---------------------------------------------------------------------
		public ActionResult Edit(int id)
		{
			var profile = ProfileManager.GetProfile(id, ZenveVikServer);
			return View(profile);
		}

		//---------------------------------------------------------------------
		[HttpPost]
		public ActionResult Edit(Profile profile)
		{
			return Save(profile);
		}

		//---------------------------------------------------------------------
		protected override IEnumerable<KeyValuePair<String, String>> GetControllerPermissions()
		{
			// Actions with more than one key, such as ListRoleInfos under both Profile_Add and
			// Profile_Edit, appear once per key. Details shares Profile_Index and Summary shares
			// Profile_Add. Save is absent because it is private and reached only through Create
			// and Edit.
			return new List<KeyValuePair<String, String>>()
                    {
                         new KeyValuePair<String, String>(ActionProfileIndex, "Profile_Index")
                        ,new KeyValuePair<String, String>(ActionProfileListProfiles, "Profile_Index")
						,new KeyValuePair<String, String>(ActionProfileDetails, "Profile_Index")

                        ,new KeyValuePair<String, String>(ActionProfileCreate, "Profile_Add")
                        ,new KeyValuePair<String, String>(ActionProfileSummary, "Profile_Add")
                        ,new KeyValuePair<String, String>(ActionProfileListRoleInfos, "Profile_Add")
                        ,new KeyValuePair<String, String>(ActionProfileListRoleInfos, "Profile_Edit")
                        ,new KeyValuePair<String, String>(ActionProfileListDeviceGroupInfos, "Profile_Add")
                        ,new KeyValuePair<String, String>(ActionProfileListDeviceGroupInfos, "Profile_Edit")

						,new KeyValuePair<String, String>(ActionCheckActiveDirectoryGroupName, "Profile_Edit")
						,new KeyValuePair<String, String>(ActionCheckActiveDirectoryGroupName, "Profile_Add")
						,new KeyValuePair<String, String>(ActionCheckActiveDirectoryGroupName, "Profile_Index")

                        ,new KeyValuePair<String, String>(ActionFindActiveDirectoryGroups, "Profile_Edit")
						,new KeyValuePair<String, String>(ActionFindActiveDirectoryGroups, "Profile_Add")
						
						,new KeyValuePair<String, String>(ActionProfileInitDelete, "Profile_Delete")
                        ,new KeyValuePair<String, String>(ActionProfileDelete, "Profile_Delete")

                        ,new KeyValuePair<String, String>(ActionProfileEdit, "Profile_Edit")
                    };
		}

		//---------------------------------------------------------------------
		private ActionResult Save(Profile profile)
		{
			// The controller itself is passed to SaveProfile along with the profile. The outcome
			// comes back as a RequestResultViewModel and is returned as JSON for both create and
			// edit.
			RequestResultViewModel result = ProfileManager.SaveProfile(profile, this, ZenveVikServer);
			return Json(result, JsonRequestBehavior.AllowGet);
		}

	}
}
