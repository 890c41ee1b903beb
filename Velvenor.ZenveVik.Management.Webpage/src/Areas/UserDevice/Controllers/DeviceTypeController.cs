/*
 * Serves the management pages for device types: listing, viewing, creating, editing, copying and
 * deleting them, plus dialog actions for the variables, enum values, actions and events inside a
 * type. Loading, saving, copying, deleting and compliance checks go through DeviceTypeManager with
 * the ZenveVikServer supplied by the base controller. Create and Edit POSTs share one private Save
 * path, and Copy, Delete and Save answer with the manager's result as JSON. The dialog actions
 * only return partial views bound to a new or posted model and never call the manager.
 * GetControllerPermissions ties each action name to the permission keys that guard it.
 */
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Velvenor.ZenveVik.Management.Lang.Resources;
using Velvenor.ZenveVik.Management.Webpage.Models;
using Velvenor.ZenveVik.Management.Webpage.Models.Managers;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Web.Mvc;
using System.Security.Claims;
using Velvenor.ZenveVik.Management.Webpage.Helpers;

namespace Velvenor.ZenveVik.Management.Webpage.Areas.UserDevice.Controllers
{
    /// <summary>
    /// Derives from ZenveVikController, which supplies ZenveVikServer and declares the overridable
    /// GetControllerPermissions used below.
    /// </summary>
    public class DeviceTypeController : ZenveVikController
    {
        /// <summary>
        /// These constants are the action keys in GetControllerPermissions, and each equals the
        /// name of a public action method here. If a method is renamed without changing its
        /// constant, the permission entry points at a name that no action has.
        /// </summary>
        private const string ActionIndex = "Index";
        private const string ActionSummary = "Summary";
        private const string ActionCreate = "Create";
        private const string ActionEdit = "Edit";
        private const string ActionDelete = "Delete";
        private const string ActionDetails = "Details";
        private const string ActionCopy = "Copy";
        private const string ActionListDeviceTypeInfos = "ListDeviceTypeInfos";
        private const string ActionListDeviceTypeVariables = "ListDeviceTypeVariables";
        private const string ActionAddStringDeviceVariable = "AddStringDeviceVariable";
        private const string ActionEditStringDeviceVariable = "EditStringDeviceVariable";
        private const string ActionAddBoolDeviceVariable = "AddBoolDeviceVariable";
        private const string ActionEditBoolDeviceVariable = "EditBoolDeviceVariable";
        private const string ActionAddEnumDeviceVariable = "AddEnumDeviceVariable";
        private const string ActionEditEnumDeviceVariable = "EditEnumDeviceVariable";
        private const string ActionAddEnumValue = "AddEnumValue";
        private const string ActionEditEnumValue = "EditEnumValue";
        private const string ActionAddDeviceAction = "AddDeviceAction";
        private const string ActionEditDeviceAction = "EditDeviceAction";
        private const string ActionShowDeviceGroupCompliance = "ShowDeviceGroupCompliance";
        private const string ActionAddDeviceEvent = "AddDeviceEvent";
        private const string ActionEditDeviceEvent = "EditDeviceEvent";

        /// <summary>
        /// Every public action of this controller appears at least once in this list. The variable,
        /// enum, action and event dialogs appear twice, once with DeviceType_Add and once with
        /// DeviceType_Edit, because both the create and the edit pages open them. Summary is keyed
        /// to DeviceType_Add only, and Details shares DeviceType_Index with the list. A newly added
        /// action needs its own entry here.
        /// </summary>
        protected override IEnumerable<KeyValuePair<string, string>> GetControllerPermissions()
        {
            return new List<KeyValuePair<string, string>>
            {
                // Index
                new KeyValuePair<string, string>(ActionIndex, "DeviceType_Index"),
                new KeyValuePair<string, string>(ActionListDeviceTypeInfos, "DeviceType_Index"),
                new KeyValuePair<string, string>(ActionDetails, "DeviceType_Index"),

                // Copy
                new KeyValuePair<string, string>(ActionCopy, "DeviceType_Copy"),

                // Create
                new KeyValuePair<string, string>(ActionCreate, "DeviceType_Add"),
                
                // Summary
                new KeyValuePair<string, string>(ActionSummary, "DeviceType_Add"),
                
                // Edit
                new KeyValuePair<string, string>(ActionEdit, "DeviceType_Edit"),
                new KeyValuePair<string, string>(ActionShowDeviceGroupCompliance, "DeviceType_Edit"),

                // Delete
                new KeyValuePair<string, string>(ActionDelete, "DeviceType_Delete"),

                // DeviceVariables
                new KeyValuePair<string, string>(ActionListDeviceTypeVariables, "DeviceType_Add"),
                new KeyValuePair<string, string>(ActionListDeviceTypeVariables, "DeviceType_Edit"),
                new KeyValuePair<string, string>(ActionAddStringDeviceVariable, "DeviceType_Add"),
                new KeyValuePair<string, string>(ActionAddStringDeviceVariable, "DeviceType_Edit"),
                new KeyValuePair<string, string>(ActionEditStringDeviceVariable, "DeviceType_Add"),
                new KeyValuePair<string, string>(ActionEditStringDeviceVariable, "DeviceType_Edit"),
                new KeyValuePair<string, string>(ActionAddBoolDeviceVariable, "DeviceType_Add"),
                new KeyValuePair<string, string>(ActionAddBoolDeviceVariable, "DeviceType_Edit"),
                new KeyValuePair<string, string>(ActionEditBoolDeviceVariable, "DeviceType_Add"),
                new KeyValuePair<string, string>(ActionEditBoolDeviceVariable, "DeviceType_Edit"),
                new KeyValuePair<string, string>(ActionAddEnumDeviceVariable, "DeviceType_Add"),
                new KeyValuePair<string, string>(ActionAddEnumDeviceVariable, "DeviceType_Edit"),
                new KeyValuePair<string, string>(ActionEditEnumDeviceVariable, "DeviceType_Add"),
                new KeyValuePair<string, string>(ActionEditEnumDeviceVariable, "DeviceType_Edit"),
                new KeyValuePair<string, string>(ActionAddEnumValue, "DeviceType_Add"),
                new KeyValuePair<string, string>(ActionAddEnumValue, "DeviceType_Edit"),
                new KeyValuePair<string, string>(ActionEditEnumValue, "DeviceType_Add"),
                new KeyValuePair<string, string>(ActionEditEnumValue, "DeviceType_Edit"),

                // DeviceActions and -Events
                new KeyValuePair<string, string>(ActionAddDeviceAction, "DeviceType_Add"),
                new KeyValuePair<string, string>(ActionAddDeviceAction, "DeviceType_Edit"),
                new KeyValuePair<string, string>(ActionEditDeviceAction, "DeviceType_Add"),
                new KeyValuePair<string, string>(ActionEditDeviceAction, "DeviceType_Edit"),
                new KeyValuePair<string, string>(ActionAddDeviceEvent, "DeviceType_Add"),
                new KeyValuePair<string, string>(ActionAddDeviceEvent, "DeviceType_Edit"),
                new KeyValuePair<string, string>(ActionEditDeviceEvent, "DeviceType_Add"),
                new KeyValuePair<string, string>(ActionEditDeviceEvent, "DeviceType_Edit")
            };
        }

        /// <summary>
        /// Renders the list page and sets a flag so the view can enable or disable adding a device
        /// type according to the DeviceType_Add permission.
        /// </summary>
        public ActionResult Index()
        {
            // This is a direct cast, so a current principal that is not a ClaimsPrincipal throws
            // InvalidCastException, while a null principal is passed on as null.
            var access = PermissionManager.CheckResourceAccess((ClaimsPrincipal)Thread.CurrentPrincipal, "DeviceType_Add");
            ViewBag.AddDeviceTypeActionState = access ? PageActionState.Enabled : PageActionState.Disabled;

            return View();
        }

        /// <summary>
        /// Loads the stored type and fills DeviceGroupCompliance with the nodes of its compliance
        /// tree before rendering, so the view receives both in one model.
        /// </summary>
        public ActionResult Details(int id)
        {
            DeviceType deviceType = DeviceTypeManager.GetDeviceType(id, ZenveVikServer);
            deviceType.DeviceGroupCompliance = DeviceTypeManager.GetDeviceGroupComplianceTree(deviceType, ZenveVikServer).GetNodes();
            return View(deviceType);
        }

        /// <summary>
        /// Builds a read-only tree of a posted, unsaved device type for the review step. The
        /// General section is always included. Events and Variables are included only if they have
        /// children. Device Groups is always included. The Finish button is shown only when the
        /// compliance tree reports an assigned group.
        /// </summary>
        [HttpPost]
        public ActionResult Summary(DeviceType deviceType)
        {
            var generalNode = new TreeViewItemModel() { Text = GuiStrings.GENERAL };
            generalNode.Items = new List<TreeViewItemModel>();
            var nameNode = new TreeViewItemModel() { Text = $"{NameStrings.NAME}: {deviceType.Name}" };
            var collectionNode = new TreeViewItemModel() { Text = $"{GuiStrings.COLLECTION}: {deviceType.CollectionName} ({deviceType.CollectionID})" };
            var validationPatternNode = new TreeViewItemModel() { Text = $"{NameStrings.DEVICE_NAME_VALIDATION_PATTERN}: {deviceType.DeviceNameValidationPattern}" };
            generalNode.Items.Add(nameNode);
            generalNode.Items.Add(collectionNode);
            generalNode.Items.Add(validationPatternNode);

            var eventsNode = new TreeViewItemModel() { Text = GuiStrings.EVENTS };
            eventsNode.Items = new List<TreeViewItemModel>();

            // A null DeviceEvents collection is skipped, so null and empty both leave eventsNode
            // childless, and that section is then dropped from the tree.
            if (deviceType.DeviceEvents != null)
            {
                foreach (var deviceEvent in deviceType.DeviceEvents)
                {
                    var deviceEventNode = new TreeViewItemModel() { Text = $"{deviceEvent.ExecutionTime.ToString()}: {deviceEvent.Command}" };
                    eventsNode.Items.Add(deviceEventNode);
                }
            }

            var variablesNode = new TreeViewItemModel() { Text = GuiStrings.VARIABLES };
            variablesNode.Items = new List<TreeViewItemModel>();
            if (deviceType.DeviceVariables != null)
            {
                foreach (var deviceVariable in deviceType.DeviceVariables)
                {
                    var variableNode = new TreeViewItemModel { Items = new List<TreeViewItemModel>() };
                    // Labels look like "Display (name)": a display name Port with variable name
                    // port_no gives "Port (port_no)".
                    variableNode.Text = deviceVariable.VariableDisplayName + " (" + deviceVariable.VariableName + ")";

                    var dataTypeNode = new TreeViewItemModel() { Text = $"{NameStrings.DATA_TYPE}: {deviceVariable.DataType.ToString()}" };
                    var descriptionNode = new TreeViewItemModel() { Text = $"{NameStrings.DESCRIPTION}: {deviceVariable.Description}" };
                    var requiredNode = new TreeViewItemModel() { Text = $"{NameStrings.REQUIRED}: {(deviceVariable.Required ? GuiStrings.YES : GuiStrings.NO)}" };
                    var editableNode = new TreeViewItemModel() { Text = $"{NameStrings.EDITABLE}: {(deviceVariable.Editable ? GuiStrings.YES : GuiStrings.NO)}" };

                    variableNode.Items.Add(dataTypeNode);
                    variableNode.Items.Add(descriptionNode);
                    variableNode.Items.Add(requiredNode);
                    variableNode.Items.Add(editableNode);

                    // The cast in each case assumes that DataType matches the runtime subclass. A
                    // String-tagged variable that is not a StringDeviceVariable throws
                    // InvalidCastException. Data types without a case add no extra child nodes.
                    switch (deviceVariable.DataType)
                    {
                        case DeviceVariableDataType.String:
                            var stringValidationPatternNode = new TreeViewItemModel() { Text = $"{NameStrings.VALIDATION_PATTERN}: {((StringDeviceVariable)deviceVariable).ValidationPattern}" };
                            var stringDefaultValueNode = new TreeViewItemModel() { Text = $"{NameStrings.DEFAULT_VALUE}: {((StringDeviceVariable)deviceVariable).DefaultValue}" };
                            variableNode.Items.Add(stringValidationPatternNode);
                            variableNode.Items.Add(stringDefaultValueNode);
                            break;
                        case DeviceVariableDataType.Bool:
                            var boolDefaultValueNode = new TreeViewItemModel() { Text = $"{NameStrings.DEFAULT_VALUE}: {(((BoolDeviceVariable)deviceVariable).DefaultValue ? GuiStrings.YES : GuiStrings.NO)}" };
                            variableNode.Items.Add(boolDefaultValueNode);
                            break;
                        case DeviceVariableDataType.Enum:
                            // A Values node is added only when both EnumDataType and EnumValues
                            // are non-null. An empty, non-null EnumValues still adds a Values node
                            // with no children.
                            if (((EnumDeviceVariable)deviceVariable).EnumDataType != null && ((EnumDeviceVariable)deviceVariable).EnumDataType.EnumValues != null)
                            {
                                var enumValuesNode = new TreeViewItemModel() { Text = GuiStrings.VALUES };
                                enumValuesNode.Items = new List<TreeViewItemModel>();
                                foreach (var enumValue in ((EnumDeviceVariable)deviceVariable).EnumDataType.EnumValues)
                                {
                                    var valueNode = new TreeViewItemModel() { Text = enumValue.ValueDisplayName + " (" + enumValue.ValueName + ")" };
                                    enumValuesNode.Items.Add(valueNode);
                                }
                                variableNode.Items.Add(enumValuesNode);
                            }
                            break;
                    }

                    variablesNode.Items.Add(variableNode);
                }
            }

            // Runs on the posted type before GetDeviceGroupComplianceTree below, so the tree is
            // built from the type as it stands after this call.
            DeviceTypeManager.ValidateDeviceGroupCompliance(deviceType, ZenveVikServer);
            var treeContentAssigned = new TreeViewItemModel() { Text = GuiStrings.ASSIGNED, Items = new List<TreeViewItemModel>(), ImageUrl = "~/Content/Images/placeholder_16.png"
            };
            treeContentAssigned.ImageHtmlAttributes = new Dictionary<string, string>() { { "class", $"{"zenvevik-icon zenvevik-icon-xs zenvevik-icon-xs-checked"}" } };
            treeContentAssigned.Expanded = false;
            var treeContentNotAssigned = new TreeViewItemModel() { Text = GuiStrings.NOT_ASSIGNED, Items = new List<TreeViewItemModel>(),
                ImageUrl = "~/Content/Images/placeholder_16.png"
            };
            treeContentNotAssigned.ImageHtmlAttributes = new Dictionary<string, string>() { { "class", $"{"zenvevik-icon zenvevik-icon-xs zenvevik-icon-xs-unchecked"}" } };
            treeContentNotAssigned.Expanded = false;
            var viewModel = new Webpage.Models.ViewModels.SummaryModel();
            var deviceGroupNode = new TreeViewItemModel() { Text = GuiStrings.DEVICE_GROUPS, Items = new List<TreeViewItemModel>() };
            deviceGroupNode.Expanded = true;
            // IsOneGroupAssigned alone decides ShowFinishButton, and the tree's nodes become the
            // children of the expanded Device Groups node.
            var dgInfo = DeviceTypeManager.GetDeviceGroupComplianceTree(deviceType, ZenveVikServer);
            viewModel.ShowFinishButton = dgInfo.IsOneGroupAssigned;
            deviceGroupNode.Items.AddRange(dgInfo.GetNodes());

            var treeView = new List<TreeViewItemModel>();
            treeView.Add(generalNode);
            // The final order is General, Events, Variables, Device Groups. For example, a type
            // with no events and two variables yields three top-level nodes: General, Variables
            // with two children, and Device Groups.
            if (eventsNode.Items.Count > 0)
            {
                treeView.Add(eventsNode);
            }
            if (variablesNode.Items.Count > 0)
            {
                treeView.Add(variablesNode);
            }
            treeView.Add(deviceGroupNode);

            viewModel.TreeView = treeView;

            return PartialView(viewModel);

        }

        /// <summary>
        /// Starts creation from a template generated by the manager instead of an empty DeviceType.
        /// </summary>
        public ActionResult Create()
        {
            var deviceType = DeviceTypeManager.GenerateDeviceTypeTemplate(ZenveVikServer);
            return PartialView(deviceType);
        }

        /// <summary>
        /// Create and Edit POSTs both delegate unchanged to Save, so they behave the same apart
        /// from the model they receive.
        /// </summary>
        [HttpPost]
        public ActionResult Create(DeviceType deviceType)
        {
            return Save(deviceType);
        }

        /// <summary>
        /// Loads a type the same way Details does but renders the Edit view.
        /// </summary>
        public ActionResult Edit(int id)
        {
            var deviceType = DeviceTypeManager.GetDeviceType(id, ZenveVikServer);
            deviceType.DeviceGroupCompliance = DeviceTypeManager.GetDeviceGroupComplianceTree(deviceType, ZenveVikServer).GetNodes();
            return View(deviceType);
        }

        [HttpPost]
        public ActionResult Edit(DeviceType deviceType)
        {
            return Save(deviceType);
        }

        /// <summary>
        /// The manager creates the copy from the stored type with this id, and its result goes back
        /// as JSON.
        /// </summary>
        [HttpPost]
        public ActionResult Copy(int id)
        {
            var result = DeviceTypeManager.CopyDeviceType(id, ZenveVikServer);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        public ActionResult Delete(int id)
        {
            // The id is part of the dialog id so each confirmation dialog is distinct. For
            // example, id 42 gives "deletedevicetype42".
            ViewBag.DialogID = "deletedevicetype" + id.ToString();
            DeviceType deviceType = DeviceTypeManager.GetDeviceType(id, ZenveVikServer);
            return View(deviceType);
        }

        /// <summary>
        /// Deletes the type bound from the posted form and returns the manager's result as JSON.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(DeviceType deviceType)
        {
            var result = DeviceTypeManager.DeleteDeviceType(deviceType, ZenveVikServer);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Loads all device type infos, then Kendo's ToDataSourceResult applies the grid request's
        /// paging, sorting, filtering and grouping in memory. Json is called without AllowGet here,
        /// so MVC refuses to serve this result to a GET request.
        /// </summary>
        public ActionResult ListDeviceTypeInfos([DataSourceRequest] DataSourceRequest request)
        {
            ICollection<DeviceTypeInfo> list = DeviceTypeManager.ListDeviceTypeInfos(ZenveVikServer);            

            return Json(list.ToDataSourceResult(request));
        }

        /// <summary>
        /// Returns the stored type's variables as a plain JSON array rather than a
        /// DataSourceResult. As with the info list, the result is served only to non-GET requests.
        /// </summary>
        public ActionResult ListDeviceTypeVariables([DataSourceRequest] DataSourceRequest request, int id)
        {
            ICollection<AbstractDeviceVariable> list = DeviceTypeManager.GetDeviceType(id, ZenveVikServer).DeviceVariables;
            return Json(list);
        }

        public ActionResult AddStringDeviceVariable()
        {
            // The string-variable Add and Edit actions share the dialog id "stringvar" and the
            // partial "StringDeviceVariable", and differ only in handing over a new variable or
            // the posted one.
            ViewBag.DialogID = "stringvar";
            StringDeviceVariable deviceVariable = new StringDeviceVariable();
            return PartialView("StringDeviceVariable", deviceVariable);
        }

        /// <summary>
        /// This is the only variable dialog restricted to POST. The other Edit dialog actions
        /// accept any verb.
        /// </summary>
        [HttpPost]
        public ActionResult EditStringDeviceVariable(StringDeviceVariable variable)
        {
            ViewBag.DialogID = "stringvar";
            return PartialView("StringDeviceVariable", variable);
        }

        public ActionResult AddBoolDeviceVariable()
        {
            ViewBag.DialogID = "boolvar";
            BoolDeviceVariable deviceVariable = new BoolDeviceVariable();
            return PartialView("BoolDeviceVariable", deviceVariable);
        }

        /// <summary>
        /// Echoes the posted bool variable back into the shared "boolvar" dialog without saving it.
        /// </summary>
        public ActionResult EditBoolDeviceVariable(BoolDeviceVariable variable)
        {
            ViewBag.DialogID = "boolvar";
            return PartialView("BoolDeviceVariable", variable);
        }

        /// <summary>
        /// Unlike the other Add actions, this one also creates the nested EnumDataType, so the
        /// model handed to the partial has it non-null.
        /// </summary>
        public ActionResult AddEnumDeviceVariable()
        {
            ViewBag.DialogID = "enumvar";
            EnumDeviceVariable deviceVariable = new EnumDeviceVariable();
            deviceVariable.EnumDataType = new EnumDataType();

            return PartialView("EnumDeviceVariable", deviceVariable);
        }

        /// <summary>
        /// Echoes the posted enum variable back into the "enumvar" dialog without saving it.
        /// </summary>
        public ActionResult EditEnumDeviceVariable(EnumDeviceVariable variable)
        {
            ViewBag.DialogID = "enumvar";
            return PartialView("EnumDeviceVariable", variable);
        }

        /// <summary>
        /// Enum values get their own dialog id "enumvalue", separate from the enum variable dialog
        /// that holds them.
        /// </summary>
        public ActionResult AddEnumValue()
        {
            ViewBag.DialogID = "enumvalue";
            EnumValue enumValue = new EnumValue();
            return PartialView("EnumValue", enumValue);
        }

        public ActionResult EditEnumValue(EnumValue enumValue)
        {
            ViewBag.DialogID = "enumvalue";
            return PartialView("EnumValue", enumValue);
        }

        /// <summary>
        /// The Add and Edit action dialogs share the id "DeviceAction" and render the same partial
        /// with either a new action or the posted one.
        /// </summary>
        public ActionResult AddDeviceAction()
        {
            ViewBag.DialogID = "DeviceAction";
            DeviceAction deviceAction = new DeviceAction();
            return PartialView("DeviceAction", deviceAction);
        }

        public ActionResult EditDeviceAction(DeviceAction deviceAction)
        {
            ViewBag.DialogID = "DeviceAction";
            return PartialView("DeviceAction", deviceAction);
        }

        /// <summary>
        /// Builds the compliance tree for a posted type and returns only its nodes as the partial's
        /// model, without saving the type.
        /// </summary>
        public ActionResult ShowDeviceGroupCompliance(DeviceType deviceType)
        {
            return PartialView(DeviceTypeManager.GetDeviceGroupComplianceTree(deviceType, ZenveVikServer).GetNodes());
        }

        /// <summary>
        /// Only the event dialogs set IsInEditMode: false for Add here and true for Edit below,
        /// while both use the same partial and dialog id.
        /// </summary>
        public ActionResult AddDeviceEvent()
        {
            ViewBag.DialogID = "deviceEvent";
            ViewBag.IsInEditMode = false;
            DeviceEvent deviceEvent = new DeviceEvent();
            return PartialView("DeviceEvent", deviceEvent);
        }

        public ActionResult EditDeviceEvent(DeviceEvent deviceEvent)
        {
            ViewBag.DialogID = "deviceEvent";
            ViewBag.IsInEditMode = true;
            return PartialView("DeviceEvent", deviceEvent);
        }

        /// <summary>
        /// Both Create and Edit POST reach SaveDeviceType through this method, and the controller
        /// instance is passed along with the type. The manager's result is returned as JSON
        /// whatever it contains.
        /// </summary>
        private ActionResult Save(DeviceType deviceType)
        {
            var result = DeviceTypeManager.SaveDeviceType(deviceType, this, ZenveVikServer);
            return Json(result, JsonRequestBehavior.AllowGet);
        }
    }
}
