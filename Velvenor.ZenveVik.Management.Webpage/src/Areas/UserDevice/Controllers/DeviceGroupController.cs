/*
 * Serves the device group pages of the management site, from the grid listing through the create,
 * edit and delete dialogs to the condition editor dialogs. Reads and writes go through
 * DeviceGroupManager against ZenveVikServer, and results go back to the page as JSON or as views.
 * Create and Edit posts both end in Save, so the manager gets the same model either way. Summary
 * turns a posted, unsaved group into a tree for display. GetControllerPermissions ties each action
 * name to the permission strings the base controller works with.
 */
namespace Velvenor.ZenveVik.Management.Webpage.Areas.UserDevice.Controllers
{
    using Velvenor.ZenveVik.Management.Webpage.Helpers;
    using Velvenor.ZenveVik.Management.Webpage.Models;
    using Velvenor.ZenveVik.Management.Webpage.Models.Managers;
    using Velvenor.ZenveVik.Management.Webpage.Models.ViewModels;
    using Kendo.Mvc.UI;
    using Kendo.Mvc.Extensions;
    using System;
    using System.Collections.Generic;
    using Wcf = Velvenor.ZenveVik.Management.Client;
    using System.Linq;
    using System.Web.Mvc;
    using System.Security.Claims;
    using System.Threading;

    public class DeviceGroupController : ZenveVikController
    {
        /// <summary>
        /// Each constant spells the name of an action method below and is used as a key in
        /// GetControllerPermissions. A renamed method no longer lines up with its permission entry
        /// unless its constant changes with it.
        /// </summary>
        private const string ActionIndex = "Index";
        private const string ActionSummary = "Summary";
        private const string ActionCreate = "Create";
        private const string ActionEdit = "Edit";
        private const string ActionDelete = "Delete";
        private const string ActionInitDelete = "InitDelete";
        private const string ActionListDeviceGroups = "ListDeviceGroups";
        private const string ActionAddDeviceVariableCondition = "AddDeviceVariableCondition";
        private const string ActionAddDeviceNameCondition = "AddDeviceNameCondition";
        private const string ActionAddDeviceTypeNameCondition = "AddDeviceTypeNameCondition";
        private const string ActionEditDeviceVariableCondition = "EditDeviceVariableCondition";
        private const string ActionEditDeviceNameCondition = "EditDeviceNameCondition";
        private const string ActionEditDeviceTypeNameCondition = "EditDeviceTypeNameCondition";
        public ActionResult Index()
        {
            // The cast throws InvalidCastException if the thread principal is not a
            // ClaimsPrincipal. The DeviceGroup_Add result only locks or unlocks the add button
            // here, because Create is guarded through the permission map.
            var canAdd = PermissionManager.CheckResourceAccess((ClaimsPrincipal)Thread.CurrentPrincipal, "DeviceGroup_Add");
            ViewBag.AddDeviceGroupActionState = canAdd ? PageActionState.NotLockedAndSelected : PageActionState.LockedAndDeselected;
            return View();
        }
        /// <summary>
        /// Kendo binds the grid's paging, sorting and filtering into request, and
        /// ToDataSourceResult applies them to whatever the manager returned. Json is called without
        /// AllowGet, so MVC refuses this action on a GET and the grid has to post.
        /// </summary>
        public ActionResult ListDeviceGroups([DataSourceRequest] DataSourceRequest request) 
        {
            var result = DeviceGroupManager.ListDeviceGroups(ZenveVikServer);
            return Json(result.ToDataSourceResult(request));
        }
        /// <summary>
        /// Returns a partial view with an empty group, for use as dialog content. Edit's GET, by
        /// contrast, renders a full view.
        /// </summary>
        public ActionResult Create()
        {
            return PartialView(new Webpage.Models.DeviceGroup());
        }
        [HttpPost]
        public ActionResult Create(Webpage.Models.DeviceGroup deviceGroup)
        {
            return Save(deviceGroup);
        }
        public ActionResult Edit(int id)
        {
            var deviceGroup = DeviceGroupManager.GetDeviceGroup(id, ZenveVikServer);
            return View(deviceGroup);
        }
        [HttpPost]
        public ActionResult Edit(Webpage.Models.DeviceGroup deviceGroup)
        {
            return Save(deviceGroup);
        }
        /// <summary>
        /// The dialog id carries the group id, so id 42 gives "deletedevicegroup42" and dialogs for
        /// different groups do not clash. It renders the Delete view rather than a view named after
        /// this action.
        /// </summary>
        public ActionResult InitDelete(int id, string deviceGroupName)
        {
            ViewBag.DialogID = "deletedevicegroup" + id.ToString();
            var deviceGroup = DeviceGroupManager.GetDeviceGroup(id, ZenveVikServer);
            return View(ActionDelete, deviceGroup);
        }
        [HttpPost]
        public ActionResult Delete(int id, string deviceGroupName)
        {
            // The manager gets both the id and the name. The JSON result is allowed on GET even
            // though the attribute limits the action to POST.
            var result = DeviceGroupManager.DeleteDeviceGroup(id, deviceGroupName, ZenveVikServer);
            return Json(result, JsonRequestBehavior.AllowGet);
        }
        [HttpPost]
        public ActionResult Summary(Webpage.Models.DeviceGroup deviceGroup)
        {
            var treeData = new List<TreeViewItemModel>();
            var generalRoot = new TreeViewItemModel()
            {
                Text = Velvenor.ZenveVik.Management.Lang.Resources.GuiStrings.GENERAL,
                Items = new List<TreeViewItemModel>()
            };

            var names = new TreeViewItemModel()
            {
                Text = string.Format("{0}: {1}", Velvenor.ZenveVik.Management.Lang.Resources.NameStrings.NAME, deviceGroup.Name)
            };

            var descriptions = new TreeViewItemModel()
            {
                Text = string.Format("{0}: {1}", Velvenor.ZenveVik.Management.Lang.Resources.NameStrings.DESCRIPTION, deviceGroup.Description)
            };

            generalRoot.Items.Add(names);
            generalRoot.Items.Add(descriptions);
            treeData.Add(generalRoot);

            // Enumerable.Count throws ArgumentNullException if Conditions is null. The model
            // binder or the model therefore has to supply at least an empty collection.
            if (deviceGroup.Conditions.Count() > 0)
            {
                var conditionsRoot = new TreeViewItemModel()
                {
                    Text = Velvenor.ZenveVik.Management.Lang.Resources.GuiStrings.CONDITIONS,
                    Items = new List<TreeViewItemModel>()
                };

                foreach (var condition in deviceGroup.Conditions)
                {
                    var fieldName = string.Empty;

                    // A variable condition shows its own variable name, while the other two kinds
                    // show a localized label. Any other type leaves fieldName empty, and the node
                    // still appears.
                    switch (condition.Type)
                    {
                        case ConditionType.DeviceVariable:
                            // The as cast yields null when Type says DeviceVariable but the object
                            // is another class, and reading VariableName then throws. Type and the
                            // runtime class have to agree.
                            fieldName = (condition as DeviceVariableCondition).VariableName;
                            break;
                        case ConditionType.DeviceName:
                            fieldName = Velvenor.ZenveVik.Management.Lang.Resources.NameStrings.DEVICE_NAME;
                            break;
                        case ConditionType.DeviceTypeName:
                            fieldName = Velvenor.ZenveVik.Management.Lang.Resources.GuiStrings.DEVICE_TYPE_NAME;
                            break;
                    }

                    // REGEX_MATCHES is used as a format string, with the field label as argument 0
                    // and the pattern as argument 1.
                    var itemNode = new TreeViewItemModel()
                    {
                        Text = string.Format(Velvenor.ZenveVik.Management.Lang.Resources.GuiStrings.REGEX_MATCHES, fieldName, condition.Pattern)
                    };
                    conditionsRoot.Items.Add(itemNode);
                }

                treeData.Add(conditionsRoot);
            }

            return PartialView(treeData);
        }
        /// <summary>
        /// Each Add action pairs with its Edit action. Both render the same partial view under the
        /// same dialog id, the Add one with a fresh condition and the Edit one with the model bound
        /// from the request.
        /// </summary>
        public ActionResult AddDeviceVariableCondition()
        {
            ViewBag.DialogID = "conddevvar";

            var condition = new DeviceVariableCondition();
            return PartialView("DeviceVariableCondition", condition);
        }
        public ActionResult AddDeviceNameCondition()
        {
            ViewBag.DialogID = "conddevname";

            var condition = new DeviceNameCondition();
            return PartialView("DeviceNameCondition", condition);
        }
        public ActionResult AddDeviceTypeNameCondition()
        {
            ViewBag.DialogID = "conddevtypename";

            var condition = new DeviceTypeNameCondition();
            return PartialView("DeviceTypeNameCondition", condition);
        }
        public ActionResult EditDeviceVariableCondition(DeviceVariableCondition condition)
        {
            ViewBag.DialogID = "conddevvar";
            return PartialView("DeviceVariableCondition", condition);
        }
        public ActionResult EditDeviceNameCondition(DeviceNameCondition condition)
        {
            ViewBag.DialogID = "conddevname";
            return PartialView("DeviceNameCondition", condition);
        }
        public ActionResult EditDeviceTypeNameCondition(DeviceTypeNameCondition condition)
        {
            ViewBag.DialogID = "conddevtypename";
            return PartialView("DeviceTypeNameCondition", condition);
        }
        /// <summary>
        /// Each condition dialog action appears twice, once under DeviceGroup_Add and once under
        /// DeviceGroup_Edit, so the dialogs are listed for both the create and the edit flows.
        /// Because the keys are action names, one entry covers both the GET and POST overloads of
        /// Create and Edit. Summary is mapped only to DeviceGroup_Add.
        /// </summary>
        protected override IEnumerable<KeyValuePair<string, string>> GetControllerPermissions()
        {
            var controllerPermissionMap = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>(ActionIndex, "DeviceGroup_Index"),
                new KeyValuePair<string, string>(ActionListDeviceGroups, "DeviceGroup_Index"),
                new KeyValuePair<string, string>(ActionCreate, "DeviceGroup_Add"),
                new KeyValuePair<string, string>(ActionSummary, "DeviceGroup_Add"),
                new KeyValuePair<string, string>(ActionEdit, "DeviceGroup_Edit"),
                new KeyValuePair<string, string>(ActionInitDelete, "DeviceGroup_Delete"),
                new KeyValuePair<string, string>(ActionDelete, "DeviceGroup_Delete"),
                new KeyValuePair<string, string>(ActionAddDeviceVariableCondition, "DeviceGroup_Add"),
                new KeyValuePair<string, string>(ActionAddDeviceVariableCondition, "DeviceGroup_Edit"),
                new KeyValuePair<string, string>(ActionAddDeviceNameCondition, "DeviceGroup_Add"),
                new KeyValuePair<string, string>(ActionAddDeviceNameCondition, "DeviceGroup_Edit"),
                new KeyValuePair<string, string>(ActionAddDeviceTypeNameCondition, "DeviceGroup_Add"),
                new KeyValuePair<string, string>(ActionAddDeviceTypeNameCondition, "DeviceGroup_Edit"),
                new KeyValuePair<string, string>(ActionEditDeviceVariableCondition, "DeviceGroup_Add"),
                new KeyValuePair<string, string>(ActionEditDeviceVariableCondition, "DeviceGroup_Edit"),
                new KeyValuePair<string, string>(ActionEditDeviceNameCondition, "DeviceGroup_Add"),
                new KeyValuePair<string, string>(ActionEditDeviceNameCondition, "DeviceGroup_Edit"),
                new KeyValuePair<string, string>(ActionEditDeviceTypeNameCondition, "DeviceGroup_Add"),
                new KeyValuePair<string, string>(ActionEditDeviceTypeNameCondition, "DeviceGroup_Edit")
            };

            return controllerPermissionMap;
        }
        /// <summary>
        /// The controller passes itself to the manager along with the server connection. Create and
        /// edit both return the manager's result as JSON, and that JSON is allowed on GET.
        /// </summary>
        private ActionResult Save(Webpage.Models.DeviceGroup deviceGroup)
        {
            var result = DeviceGroupManager.SaveDeviceGroup(deviceGroup, this, ZenveVikServer);
            return Json(result, JsonRequestBehavior.AllowGet);
        }
    }
}
