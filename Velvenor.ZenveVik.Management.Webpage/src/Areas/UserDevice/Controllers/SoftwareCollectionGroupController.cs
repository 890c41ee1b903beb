/*
 * Serves the pages and AJAX endpoints for software collection groups. The Index page shows or
 * hides its add button depending on a permission. The grid loads through
 * ListSoftwareCollectionGroupInfos. Create and Edit forms post to the shared Save, which hands the
 * group to SoftwareCollectionGroupManager and returns its RequestResultViewModel as JSON. Summary
 * renders a tree of the posted group, and the condition actions only render dialogs around a model
 * they are given. GetControllerPermissions returns the action-to-permission pairs to the base
 * ZenveVikController.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Web.Mvc;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Velvenor.ZenveVik.Management.Lang.Resources;
using Velvenor.ZenveVik.Management.Webpage.Helpers;
using Velvenor.ZenveVik.Management.Webpage.Models;
using Velvenor.ZenveVik.Management.Webpage.Models.Managers;
using Velvenor.ZenveVik.Management.Webpage.Models.ViewModels;

namespace Velvenor.ZenveVik.Management.Webpage.Areas.UserDevice.Controllers {
    public class SoftwareCollectionGroupController : ZenveVikController {

        #region ActionNames
        /// <summary>
        /// These strings must equal the action method names, because they key the permission list
        /// in GetControllerPermissions; ActionDelete is also used as a view name in InitDelete.
        /// </summary>
        private const string ActionIndex = "Index";
        private const string ActionListSoftwareCollectionGroupInfos = "ListSoftwareCollectionGroupInfos";
        private const string ActionCreate = "Create";
        private const string ActionSummary = "Summary";
        private const string ActionEdit = "Edit";
        private const string ActionInitDelete = "InitDelete";
        private const string ActionDelete = "Delete";
        private const string ActionAddSoftwareCollectionCondition = "AddSoftwareCollectionCondition";
        private const string ActionEditSoftwareCollectionCondition = "EditSoftwareCollectionCondition";
        #endregion

        public ActionResult Index() {
            // The thread principal is cast explicitly, so it must be a ClaimsPrincipal when this
            // runs.
            bool pageAccessable = PermissionManager.CheckResourceAccess((ClaimsPrincipal)System.Threading.Thread.CurrentPrincipal, "SoftwareCollectionGroup_Add");
            // A user without the add permission gets a hidden button, not a disabled one.
            ViewBag.AddSoftwareCollectionGroupActionState = pageAccessable ? PageActionState.Enabled : PageActionState.Hidden;

            return View();
        }

        public ActionResult ListSoftwareCollectionGroupInfos([DataSourceRequest] DataSourceRequest request) {
            // Every group is fetched. ToDataSourceResult then pages, sorts and filters the list in
            // memory; with a page size of 20, page 2 yields items 21 to 40 of the full list.
            ICollection<SoftwareCollectionGroupInfo> groupInfos = SoftwareCollectionGroupManager.ListSoftwareCollectionGroupInfos(ZenveVikServer);

            // Without JsonRequestBehavior.AllowGet, MVC rejects this JSON on GET requests, so the
            // grid has to read with POST.
            return Json(groupInfos.ToDataSourceResult(request));
        }

        public ActionResult Create() {
            // An empty group serves as the model for the create form.
            return PartialView(new SoftwareCollectionGroup());
        }

        [HttpPost]
        public ActionResult Create(SoftwareCollectionGroup group) {
            // Create and Edit both end in Save, so any change there affects both.
            return Save(group);
        }

        [HttpPost]
        public ActionResult Summary(SoftwareCollectionGroup group) {
            // The tree is built only from the posted, unsaved group; nothing is read from the
            // server.
            List<TreeViewItemModel> items = new List<TreeViewItemModel>();

            TreeViewItemModel generalItems = new TreeViewItemModel {
                Text = GuiStrings.GENERAL,
                Items = new List<TreeViewItemModel>
                {
                    new TreeViewItemModel
                    {
                        // Each line is "label: value". A null Name formats as empty text, giving
                        // just the label and colon.
                        Text = string.Format("{0}: {1}", NameStrings.NAME, group.Name)
                    },
                    new TreeViewItemModel
                    {
                        Text = string.Format("{0}: {1}", NameStrings.DESCRIPTION, group.Description)
                    }
                }
            };
            items.Add(generalItems);

            // Conditions must not be null here. The conditions branch is added only when at least
            // one condition exists, so an empty group shows just the general branch.
            if (group.Conditions.Count() > 0) {
                TreeViewItemModel conditionsItems = new TreeViewItemModel {
                    Text = GuiStrings.CONDITIONS,
                    Items = new List<TreeViewItemModel>()
                };

                foreach (SoftwareCollectionCondition condition in group.Conditions)
                    conditionsItems.Items.Add(new TreeViewItemModel { Text = string.Format(GuiStrings.REGEX_MATCHES, NameStrings.COLLECTION_NAME, condition.Pattern) });
                items.Add(conditionsItems);
            }

            return PartialView(items);
        }

        public ActionResult Edit(int id) {
            // The group is loaded by id and rendered as a full view, not a partial.
            SoftwareCollectionGroup softwareCollectionGroup = SoftwareCollectionGroupManager.GetSoftwareCollectionGroup(id, ZenveVikServer);

            return View(softwareCollectionGroup);
        }

        [HttpPost]
        public ActionResult Edit(SoftwareCollectionGroup softwareCollectionGroup) {
            return Save(softwareCollectionGroup);
        }

        public ActionResult InitDelete(int id, string softwareCollectionGroupName) {
            // The group id makes the dialog id unique per group; id 7 gives
            // "deletesoftwarecollectiongroup7".
            ViewBag.DialogID = "deletesoftwarecollectiongroup" + id.ToString();

            SoftwareCollectionGroup softwareCollectionGroup = SoftwareCollectionGroupManager.GetSoftwareCollectionGroup(id, ZenveVikServer);

            // The Delete view is rendered here, so InitDelete needs no view of its own.
            return View(ActionDelete, softwareCollectionGroup);
        }

        [HttpPost]
        public ActionResult Delete(int id, string name) {
            // Both the id and the name are passed to the manager.
            RequestResultViewModel result = SoftwareCollectionGroupManager.DeleteSoftwareCollectionGroup(id, name, ZenveVikServer);
            
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        public ActionResult AddSoftwareCollectionCondition() {
            // Both condition actions use this dialog id and the SoftwareCollectionCondition
            // partial, so they open the same dialog.
            ViewBag.DialogID = "conddevvar";

            SoftwareCollectionCondition condition = new SoftwareCollectionCondition();

            return PartialView("SoftwareCollectionCondition", condition);
        }

        /// <summary>
        /// The condition is model-bound from the request, not loaded, so the dialog is prefilled
        /// with whatever values the client sent.
        /// </summary>
        public ActionResult EditSoftwareCollectionCondition(SoftwareCollectionCondition condition) {
            ViewBag.DialogID = "conddevvar";
            
            return PartialView("SoftwareCollectionCondition", condition);
        }

        /// <summary>
        /// The two condition actions appear twice, once under the Add permission and once under the
        /// Edit permission. Summary is listed only under Add.
        /// </summary>
        protected override IEnumerable<KeyValuePair<string, string>> GetControllerPermissions() {
            return new List<KeyValuePair<string, string>> {
                new KeyValuePair<string, string>(ActionIndex, "SoftwareCollectionGroup_Index"),
                new KeyValuePair<string, string>(ActionListSoftwareCollectionGroupInfos, "SoftwareCollectionGroup_Index"),
                new KeyValuePair<string, string>(ActionCreate, "SoftwareCollectionGroup_Add"),
                new KeyValuePair<string, string>(ActionSummary, "SoftwareCollectionGroup_Add"),
                new KeyValuePair<string, string>(ActionAddSoftwareCollectionCondition, "SoftwareCollectionGroup_Add"),
                new KeyValuePair<string, string>(ActionAddSoftwareCollectionCondition, "SoftwareCollectionGroup_Edit"),
                new KeyValuePair<string, string>(ActionEditSoftwareCollectionCondition, "SoftwareCollectionGroup_Add"),
                new KeyValuePair<string, string>(ActionEditSoftwareCollectionCondition, "SoftwareCollectionGroup_Edit"),
                new KeyValuePair<string, string>(ActionEdit, "SoftwareCollectionGroup_Edit"),
                new KeyValuePair<string, string>(ActionDelete, "SoftwareCollectionGroup_Delete"),
                new KeyValuePair<string, string>(ActionInitDelete, "SoftwareCollectionGroup_Delete")
            };
        }

        /// <summary>
        /// The manager receives this controller as well as the group and the server.
        /// </summary>
        private ActionResult Save(SoftwareCollectionGroup group) {
            RequestResultViewModel result = SoftwareCollectionGroupManager.SaveSoftwareCollectionGroup(group, this, ZenveVikServer);

            return Json(result, JsonRequestBehavior.AllowGet);
        }
    }
}
