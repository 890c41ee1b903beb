/*
 * Serves the user group pages of the UserDevice area: a grid listing, create and edit dialogs,
 * condition dialogs, a summary tree and deletion. Reads and writes go through UserGroupManager
 * against the controller's ZenveVikServer. Create and edit posts both go through one private Save
 * that answers with a JSON RequestResultViewModel. GetControllerPermissions maps action names to
 * permission keys, using the same constants declared at the top of the class.
 */
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using Velvenor.ZenveVik.Management.Lang.Resources;
using Velvenor.ZenveVik.Management.Webpage.Helpers;
using Velvenor.ZenveVik.Management.Webpage.Models;
using Velvenor.ZenveVik.Management.Webpage.Models.Managers;
using Velvenor.ZenveVik.Management.Webpage.Models.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Web.Mvc;

namespace Velvenor.ZenveVik.Management.Webpage.Areas.UserDevice.Controllers
{
    public class UserGroupController : ZenveVikController
    {
        /// <summary>
        /// These strings equal the names of the action methods below and serve as the keys in
        /// GetControllerPermissions.
        /// </summary>
        private const string ActionIndex = "Index";
        private const string ActionListUserGroups = "ListUserGroups";
        private const string ActionCreate = "Create";
        private const string ActionEdit = "Edit";
        private const string ActionInitDelete = "InitDelete";
        private const string ActionDelete = "Delete";
        private const string ActionSummary = "Summary";
        private const string ActionAddUserCondition = "AddUserCondition";
        private const string ActionEditUserCondition = "EditUserCondition";

        #region Actions

        //
        // GET: /UserDevice/UserGroup/
        public ActionResult Index()
        { 
            // The current thread principal is cast to ClaimsPrincipal and checked for
            // UserGroup_Add. The Add button is shown Active when the check passes and Disabled
            // otherwise.
            bool AddUserGroupActionState = PermissionManager.CheckResourceAccess(Thread.CurrentPrincipal as System.Security.Claims.ClaimsPrincipal, "UserGroup_Add");
            ViewBag.AddUserGroupActionState = AddUserGroupActionState ? PageActionState.Active : PageActionState.Disabled;
            
            return View();
        }

        //
        // POST: /UserDevice/UserGroup/ListUserGroups
        public ActionResult ListUserGroups([DataSourceRequestAttribute] DataSourceRequest request)
        {
            // All groups are fetched first. Kendo's ToDataSourceResult then applies the grid
            // request's paging, sorting and filtering to that list before it is serialized.
            var userGroups = UserGroupManager.ListUserGroups(this.ZenveVikServer);
            return Json(userGroups.ToDataSourceResult(request));
        }

        //
        // GET: /UserDevice/UserGroup/Create
        public ActionResult Create()
        {
            // An empty UserGroup gives the create dialog blank fields.
            return PartialView(new UserGroup());
        }

        //
        // POST: /UserDevice/UserGroup/Create
        [HttpPost]
        public ActionResult Create(UserGroup userGroup)
        {
            // Create and Edit posts share Save, so both return the same JSON result shape.
            return this.Save(userGroup);
        }

        //
        // POST: /UserDevice/UserGroup/Summary
        [HttpPost]
        public ActionResult Summary(UserGroup userGroup)
        {
            // Builds the summary tree only from the posted group, with no server call.
            List<TreeViewItemModel> treeViewItems = new List<TreeViewItemModel>();

            TreeViewItemModel generalItem = new TreeViewItemModel();
            generalItem.Text = GuiStrings.GENERAL;
            generalItem.Items = new List<TreeViewItemModel>();
            TreeViewItemModel nameItem = new TreeViewItemModel();
            nameItem.Text = String.Format("{0}: {1}", NameStrings.NAME, userGroup.Name);
            TreeViewItemModel descriptionItem = new TreeViewItemModel();
            descriptionItem.Text = String.Format("{0}: {1}", NameStrings.DESCRIPTION, userGroup.Description);
            generalItem.Items.Add(nameItem);
            generalItem.Items.Add(descriptionItem);

            treeViewItems.Add(generalItem);

            // The Conditions node is added only when the group has at least one condition. For
            // example, a group with two conditions yields two root nodes: General, with Name and
            // Description children, and Conditions, with two children. Each condition child is
            // formatted by REGEX_MATCHES from its attribute and pattern.
            if (userGroup.Conditions.Count() > 0)
            {
                TreeViewItemModel conditionsItem = new TreeViewItemModel();
                conditionsItem.Text = GuiStrings.CONDITIONS;
                conditionsItem.Items = new List<TreeViewItemModel>();
                foreach (UserCondition condition in userGroup.Conditions)
                {
                    TreeViewItemModel conditionItem = new TreeViewItemModel();
                    conditionItem.Text = String.Format(GuiStrings.REGEX_MATCHES, condition.Attribute, condition.Pattern);
                    conditionsItem.Items.Add(conditionItem);
                }
                treeViewItems.Add(conditionsItem);
            }

            return PartialView(treeViewItems);
        }

        //
        // GET: /UserDevice/UserGroup/AddUserCondition
        public ActionResult AddUserCondition()
        {
            // Both condition dialogs render the UserCondition partial with the same dialog ID. Add
            // starts from a new condition, while edit renders the condition bound from the
            // request.
            ViewBag.DialogID = "usercondition";
            UserCondition condition = new UserCondition();
            return PartialView("UserCondition",condition);
        }

        //
        // GET: /UserDevice/UserGroup/EditUserCondition
        public ActionResult EditUserCondition(UserCondition condition)
        {
            ViewBag.DialogID = "usercondition";
            return PartialView("UserCondition",condition);
        }
	
        //
        // GET: /UserDevice/UserGroup/InitDelete/5
        public ActionResult InitDelete(int id, String userGroupName)
        {
            // The dialog ID carries the group id, so id 5 gives deleteusergroup5 and each group's
            // confirmation gets its own ID. The Delete view is then rendered with the loaded
            // group.
            ViewBag.DialogID = "deleteusergroup" + id.ToString();
            UserGroup userGroup = UserGroupManager.GetUserGroup(id, this.ZenveVikServer);
            return View(ActionDelete, userGroup);
        }

        //
        // POST: /UserDevice/UserGroup/Delete/
        [HttpPost]
        public ActionResult Delete(int id, String userGroupName)
        {
            // The manager deletes the group on the server and returns a RequestResultViewModel.
            // AllowGet lets that JSON result also answer GET requests.
            RequestResultViewModel result = UserGroupManager.DeleteUserGroup(id, userGroupName, this.ZenveVikServer);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        //
        // GET: /UserDevice/UserGroup/Edit/5
        public ActionResult Edit(int id)
        {
            // Loads the group by id to fill the full edit page.
            var userGroup = UserGroupManager.GetUserGroup(id, this.ZenveVikServer);
            return View(userGroup);
        }

        //
        // POST: /UserDevice/UserGroup/Edit
        [HttpPost]
        public ActionResult Edit(UserGroup userGroup)
        {
            return this.Save(userGroup);
        }
        #endregion

        #region ControllerPermissionsManagement
        protected override IEnumerable<KeyValuePair<String, String>> GetControllerPermissions()
        {
            // AddUserCondition and EditUserCondition each appear in two pairs, once with
            // UserGroup_Add and once with UserGroup_Edit. This ties the condition dialogs to both
            // the create and edit permissions, while Summary is paired only with UserGroup_Add.
            return new List<KeyValuePair<string, string>>()
            {
                //Page
                new KeyValuePair<string, string>(ActionIndex, "UserGroup_Index"),
                new KeyValuePair<string, string>(ActionListUserGroups, "UserGroup_Index"),
                //Create
                new KeyValuePair<string, string>(ActionCreate, "UserGroup_Add"),
                new KeyValuePair<string, string>(ActionSummary, "UserGroup_Add"),
                new KeyValuePair<string, string>(ActionAddUserCondition, "UserGroup_Add"),
                new KeyValuePair<string, string>(ActionEditUserCondition, "UserGroup_Add"),
                //Edit
                new KeyValuePair<string, string>(ActionEdit, "UserGroup_Edit"),
                new KeyValuePair<string, string>(ActionAddUserCondition, "UserGroup_Edit"),
                new KeyValuePair<string, string>(ActionEditUserCondition, "UserGroup_Edit"),
                //Delete
                new KeyValuePair<string, string>(ActionInitDelete, "UserGroup_Delete"),
                new KeyValuePair<string, string>(ActionDelete, "UserGroup_Delete")
            };
        }
        #endregion

        #region PrivateMethods

        private ActionResult Save(UserGroup userGroup)
        {
            // Passes the controller itself to the manager along with the group, then wraps the
            // manager's result as JSON with AllowGet.
            RequestResultViewModel result = UserGroupManager.SaveUserGroup(userGroup, this, this.ZenveVikServer);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        #endregion
    }
}
