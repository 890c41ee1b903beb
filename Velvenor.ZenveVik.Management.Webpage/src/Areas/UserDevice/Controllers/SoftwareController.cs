/*
 * Serves the software install and uninstall workflow of the user-device area: Kendo grid data for
 * users, devices, their groups and their software collections, the assignment configuration view,
 * summary partial views and the save endpoints. Each action passes its bound model and the
 * inherited ZenveVikServer to a manager class and returns JSON or a view built from the result.
 * Grid endpoints wrap the results in a Kendo DataSourceResult, and the software collection lists
 * go through the private filter helper at the bottom first. The two summary actions turn a pending
 * assignment into a tree of TreeViewItemModel nodes so the user can review it before calling the
 * matching save action. GetControllerPermissions pairs the action-name constants with the
 * permission names each action accepts.
 */
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Lang.Resources;
using Velvenor.ZenveVik.Management.Webpage.Areas.UserDevice.Models;
using Velvenor.ZenveVik.Management.Webpage.Helpers;
using Velvenor.ZenveVik.Management.Webpage.Models;
using Velvenor.ZenveVik.Management.Webpage.Models.Managers;
using Velvenor.ZenveVik.Management.Webpage.Models.ViewModels;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using System;
using ResourceInfo = Velvenor.ZenveVik.Management.Webpage.Models.ResourceInfo;
using ResourceType = Velvenor.ZenveVik.Management.Webpage.Models.ResourceType;

namespace Velvenor.ZenveVik.Management.Webpage.Areas.UserDevice.Controllers
{
    /// <summary>
    /// Controller handling software related tasks within the User-Device area.
    /// </summary>
    [OutputCache(NoStore = true, Duration = 0, VaryByParam = "*")]
    public class SoftwareController : ZenveVikController
    {
        #region Action Name Constants

        /// <summary>
        /// Each constant equals the name of an action method below; GetControllerPermissions uses
        /// these strings as the action half of every permission pair, so renaming an action means
        /// updating its constant too.
        /// </summary>
        private const string ActionGetResourceCountFromGroup = "GetResourceCountFromGroup";
        private const string ActionListUserInfos = "ListUserInfos";
        private const string ActionListUserGroupInfos = "ListUserGroupInfos";
        private const string ActionListDeviceInfos = "ListDeviceInfos";
        private const string ActionListDeviceGroupInfos = "ListDeviceGroupInfos";
        private const string ActionListDeviceGroupListItems = "ListDeviceGroupListItems";
        private const string ActionSoftwareCollectionAssignment = "SoftwareCollectionAssignment";
        private const string ActionListDeviceSoftwareCollections = "ListDeviceSoftwareCollections";
        private const string ActionListDeviceGroupSoftwareCollections = "ListDeviceGroupSoftwareCollections";
        private const string ActionListUserSoftwareCollections = "ListUserSoftwareCollections";
        private const string ActionListUserGroupSoftwareCollections = "ListUserGroupSoftwareCollections";
        private const string ActionSoftwareMassAssignmentsSummary = "SoftwareMassAssignmentsSummary";
        /// <summary>
        /// Besides its permission entries, this name is passed as the view name by
        /// SoftwareMassAssignmentsSummary, so the single and mass summaries render the same partial
        /// view.
        /// </summary>
        private const string ActionSoftwareAssignmentsSummary = "SoftwareAssignmentsSummary";
        private const string ActionSaveSoftwareAssignments = "SaveSoftwareAssignments";
        private const string ActionSaveSoftwareMassAssignments = "SaveSoftwareMassAssignments";

        #endregion

        #region Actions
        
        /// <summary>
        /// List user infos.
        /// </summary>
        public ActionResult ListUserInfos([DataSourceRequest] DataSourceRequest request, SoftwareAction softwareAction, string searchString, bool useOrToCombineSearchCriterias)
        {
            // The manager receives the Kendo request together with the search text and the AND/OR
            // switch, and returns both the items and a separate filtered count.
            var result = SoftwareManager.ListUsers(softwareAction, searchString, useOrToCombineSearchCriterias, ZenveVikServer, request);
            var records = result.Items.ToDataSourceResult(request);
            // Total is replaced with the manager's filtered count instead of the count
            // ToDataSourceResult derives from Items, so the grid pager reflects the full filtered
            // set rather than only the returned items.
            records.Total = result.NumItemsFiltered;
            // Plain Json without AllowGet, so this endpoint only answers non-GET requests such as
            // the grid's POST reads.
            return Json(records);
        }

        /// <summary>
        /// List user group infos.
        /// </summary>
        public ActionResult ListUserGroupInfos([DataSourceRequest] DataSourceRequest request)
        {
            // The whole group list is fetched, and sorting, filtering and paging are then applied
            // in memory by ToDataSourceResult using the grid request.
            var result = SoftwareManager.ListUserGroupInfos(ZenveVikServer);
            return Json(result.ToDataSourceResult(request));
        }

        /// <summary>
        /// List device infos.
        /// </summary>
        public ActionResult ListDeviceInfos([DataSourceRequest] DataSourceRequest request, SoftwareAction softwareAction, string searchString, string deviceGroup, bool useOrToCombineSearchCriterias)
        {
            // The device list is narrowed by search text, an optional device group and the AND/OR
            // switch, with the grid request passed on to the manager as well.
            var result = SoftwareManager.ListDeviceInfos(softwareAction, searchString, deviceGroup, useOrToCombineSearchCriterias, ZenveVikServer, request);
            // Resetting the page stops ToDataSourceResult from skipping rows a second time: for
            // page 3 with size 20, Items already holds that page's 20 rows, and without the reset
            // they would be skipped by 40 and come back empty.
            request.Page = 1;
            var records = result.Items.ToDataSourceResult(request);
            // As for users, the pager total comes from the manager's filtered count, not from the
            // number of rows returned.
            records.Total = result.NumItemsFiltered;
            return Json(records);
        }

        /// <summary>
        /// List device group infos.
        /// </summary>
        public ActionResult ListDeviceGroupInfos([DataSourceRequest] DataSourceRequest request)
        {
            // Same in-memory approach as the user groups: the full device group list is shaped by
            // the grid request.
            var result = SoftwareManager.ListDeviceGroupInfos(ZenveVikServer);
            return Json(result.ToDataSourceResult(request));
        }

        /// <summary>
        /// List device group list items.
        /// </summary>
        public ActionResult ListDeviceGroupListItems()
        {
            // Returned as a plain list rather than a DataSourceResult, so the caller receives the
            // items directly.
            var deviceGroupItems = SoftwareManager.ListDeviceGroupListItems(ZenveVikServer);
            // AllowGet lets this list be fetched with a GET request, which MVC otherwise refuses
            // for JSON results.
            return Json(deviceGroupItems, JsonRequestBehavior.AllowGet);
        }
        
        /// <summary>
        /// Retrieves a view containing the available software to be used when assigning
        /// software for the selected devices.
        /// </summary>
        /// <returns>
        /// A View displaying the software collections that can be assigned to the selected
        /// devices.
        /// </returns>
        [HttpPost]
        public ActionResult SoftwareCollectionAssignment(SoftwareAssignmentConfigurationViewModel softwareAssignmentConfiguration)
        {
            //Get the resource(s) if there is any preselected in the grid.
            if (softwareAssignmentConfiguration.PreselectedResourceIDs.Count > 0)
            {
                // Preselected rows are only looked up when IDs were sent; with an empty ID list,
                // PreselectedResources keeps whatever the model binder set.
                List<IResource> preselectedResources;
                // The lookup depends on the resource type: device IDs go to DeviceManager and user
                // IDs to UserManager, each result upcast to IResource so both fill the same list.
                if (softwareAssignmentConfiguration.ResourceType == ResourceType.Device)
                {
                    preselectedResources = DeviceManager.GetDeviceInfosByID(softwareAssignmentConfiguration.PreselectedResourceIDs, ZenveVikServer).ToList<IResource>();
                }
                else if (softwareAssignmentConfiguration.ResourceType == ResourceType.User)
                {
                    preselectedResources = UserManager.GetUserInfosByID(softwareAssignmentConfiguration.PreselectedResourceIDs, ZenveVikServer).ToList<IResource>();
                }
                else
                {
                    // Any resource type other than Device or User gets an empty preselection
                    // rather than a failed lookup.
                    preselectedResources = new List<IResource>();
                }
                // The resolved resources are written back onto the incoming model, which is then
                // passed to the view as its model.
                softwareAssignmentConfiguration.PreselectedResources = preselectedResources;
            }

            // Only the labels available for the chosen resource type are offered, handed to the
            // view through ViewBag rather than the model.
            IEnumerable<string> labels = SoftwareManager.ListSoftwareLabels(
                softwareAssignmentConfiguration.ResourceType, ZenveVikServer);
            ViewBag.SoftwareLabels = labels;
            // The view renders with the same configuration object it received, now carrying the
            // resolved preselected resources.
            return View(softwareAssignmentConfiguration);
        }

        /// <summary>
        /// List software collections (recommendations and mandatory installs)
        /// belonging to the selected device groups.
        /// </summary>
        public ActionResult ListDeviceGroupSoftwareCollections([DataSourceRequest] DataSourceRequest request, SoftwareCollectionInfoMassRequestModel requestModel)
        {
            // The mass variant resolves collections from the selected groups minus the explicitly
            // excluded resources, rather than from individual resources.
            ICollection<SoftwareCollectionInfo> collectionInfos = 
                SoftwareManager.ListSoftwareCollectionInfos(ResourceType.Device, requestModel.GroupInfos, requestModel.ExclusionResourceInfos, requestModel.SoftwareAction, ZenveVikServer);

            // Label and allocation-state filters are applied after the manager call, on the
            // already fetched collections.
            collectionInfos = ListFilteredDeviceSoftwareCollections(collectionInfos, requestModel.SoftwareLabel, requestModel.ResourceAllocationState);
            return Json(collectionInfos.ToDataSourceResult(request));
        }

        /// <summary>
        /// List software collections (recommendations and mandatory installs) for a selected device.
        /// </summary>
        public ActionResult ListDeviceSoftwareCollections([DataSourceRequest] DataSourceRequest request, SoftwareCollectionInfoRequestModel requestModel)
        {
            // The single-selection variant passes the chosen resources directly, with no groups
            // and no exclusions.
            IEnumerable<SoftwareCollectionInfo> collectionInfos =
                SoftwareManager.ListSoftwareCollectionInfos(ResourceType.Device, requestModel.ResourceInfos, requestModel.SoftwareAction, ZenveVikServer);

            // The same filter helper is reused here for device collections.
            collectionInfos = ListFilteredDeviceSoftwareCollections(collectionInfos, requestModel.SoftwareLabel, requestModel.ResourceAllocationState);
            return Json(collectionInfos.ToDataSourceResult(request));
        }

        /// <summary>
        /// List software collections (recommendations and mandatory installs)
        /// belonging to the selected user groups.
        /// </summary>
        public ActionResult ListUserGroupSoftwareCollections([DataSourceRequest] DataSourceRequest request, SoftwareCollectionInfoMassRequestModel requestModel)
        {
            // Same flow as the device group listing, but with ResourceType.User so the manager
            // resolves user groups.
            IEnumerable<SoftwareCollectionInfo> collectionInfos =
                SoftwareManager.ListSoftwareCollectionInfos(ResourceType.User, requestModel.GroupInfos, requestModel.ExclusionResourceInfos, requestModel.SoftwareAction, ZenveVikServer);
            
            // The helper is used for user collections as well; it only looks at label and install
            // allocation state, not at the resource type.
            collectionInfos = ListFilteredDeviceSoftwareCollections(collectionInfos, requestModel.SoftwareLabel, requestModel.ResourceAllocationState);
            return Json(collectionInfos.ToDataSourceResult(request));
        }

        /// <summary>
        /// List software collections (recommendations and mandatory installs) for a selected user.
        /// </summary>
        public ActionResult ListUserSoftwareCollections([DataSourceRequest] DataSourceRequest request, SoftwareCollectionInfoRequestModel requestModel)
        {
            // User counterpart of the single-device listing: explicit user resources, no group
            // expansion.
            IEnumerable<SoftwareCollectionInfo> collectionInfos =
                SoftwareManager.ListSoftwareCollectionInfos(ResourceType.User, requestModel.ResourceInfos, requestModel.SoftwareAction, ZenveVikServer);

            // Filtering is done in the controller before the grid request is applied, so Kendo
            // paging counts only the collections that passed the filters.
            collectionInfos = ListFilteredDeviceSoftwareCollections(collectionInfos, requestModel.SoftwareLabel, requestModel.ResourceAllocationState);
            return Json(collectionInfos.ToDataSourceResult(request));
        }

        /// <summary>
        /// Retrieves the summary for software assignments.
        /// </summary>
        [HttpPost]
        public ActionResult SoftwareMassAssignmentsSummary(SoftwareCollectionMassAssignmentsViewModel softwareCollectionMassAssignments)
        {
            // The summary model carries the resource type through so the shared partial view can
            // render both device and user selections.
            var summaryViewData = new SoftwareCollectionAssignmentSummaryViewModel();
            summaryViewData.ResourceType = softwareCollectionMassAssignments.ResourceType;

            #region Tree structure

            string resourceGroupHeader = string.Empty;
            string resourceGroupListHeader = string.Empty;
            string resultingResourceHeader = string.Empty;
            string resourceHeader = string.Empty;
            string resourceExceptionHeader = string.Empty;

            // Picks localized headings for the tree; any resource type other than Device or User
            // leaves all five headings as empty strings.
            switch(softwareCollectionMassAssignments.ResourceType)
            {
                case ResourceType.Device:
                    resourceGroupHeader = GuiStrings.DEVICE_GROUP_SELECTION;
                    resourceGroupListHeader = GuiStrings.DEVICE_GROUPS;
                    resultingResourceHeader = GuiStrings.RESULTING_DEVICE_SELECTION;
                    resourceHeader = GuiStrings.DEVICES;
                    resourceExceptionHeader = GuiStrings.DEVICE_EXCEPTION_SELECTION;
                    break;
                case ResourceType.User:
                    resourceGroupHeader = GuiStrings.USER_GROUP_SELECTION;
                    resourceGroupListHeader = GuiStrings.USER_GROUPS;
                    resultingResourceHeader = GuiStrings.RESULTING_USER_SELECTION;
                    resourceHeader = GuiStrings.USERS;
                    resourceExceptionHeader = GuiStrings.USER_EXCEPTION_SELECTION;
                    break;
            }

            //Gather data from the ViewModels.
            var resourceInfos = SoftwareManager.GetResourceInfos(softwareCollectionMassAssignments.ResourceType, softwareCollectionMassAssignments.GroupInfos, softwareCollectionMassAssignments.ExclusionResourceInfos, ZenveVikServer);
            // Group and exclusion names are sorted with the default string comparer so the tree
            // lists them alphabetically regardless of selection order.
            List<string> resourceGroupNames = softwareCollectionMassAssignments.GroupInfos.Select(g => g.Name).OrderBy(s => s).ToList();
            List<string> exceptionResourceNames = softwareCollectionMassAssignments.ExclusionResourceInfos.Select(g => g.Name).OrderBy(s => s).ToList();
            // Distinct labels become the second level of the software branch; collections sharing
            // a label are grouped under one node.
            List<string> softwareLabels = softwareCollectionMassAssignments.SoftwareCollections.Select(s => s.SoftwareLabel).Distinct().OrderBy(s => s).ToList();
            
            //Create the tree list structure for display on the Software Summary page.
            List<TreeViewItemModel> rootItems = new List<TreeViewItemModel>();

            // Install shows the install text; any other action value shows the uninstall text.
            var action = new TreeViewItemModel()
            {
                Text=GuiStrings.ACTION + ": " + ((softwareCollectionMassAssignments.SoftwareAction==SoftwareAction.Install) ? GuiStrings.INSTALL : GuiStrings.UNINSTALL)
            };
            
            // The heading shows the group count, e.g. three selected device groups give the
            // group-selection heading followed by "(3 " and the device-groups text and ")".
            var group = new TreeViewItemModel()
            {
                Text=resourceGroupHeader + " (" + resourceGroupNames.Count + " " + resourceGroupListHeader + ")",
                Items = new List<TreeViewItemModel>(),
                // Condense list by default.
                Expanded = false
            };
            foreach (string groupName in resourceGroupNames)
            {
                TreeViewItemModel groupSubItem = new TreeViewItemModel()
                {
                    Text = groupName
                };
                group.Items.Add(groupSubItem);
            }
           
            // Exclusions are listed by name with their count, using the plain devices or users
            // word as the unit.
            var exceptionResources = new TreeViewItemModel()
            {
                Text=resourceExceptionHeader + " (" + exceptionResourceNames.Count + " " + resourceHeader + ")",
                Items = new List<TreeViewItemModel>(),
                Expanded = false
            };
            foreach(string exceptionResourceName in exceptionResourceNames)
            {
                TreeViewItemModel exceptionResourceSubItem = new TreeViewItemModel()
                {
                    Text = exceptionResourceName
                };
                exceptionResources.Items.Add(exceptionResourceSubItem);
            }

            // The resulting count comes from the manager's resolution of groups minus exclusions,
            // so it can differ from the number of groups; e.g. two groups of 10 devices each with
            // 3 exclusions could show 17, depending on how the manager merges overlapping groups.
            var resources = new TreeViewItemModel()
            {
                Text=resultingResourceHeader + " (" + resourceInfos.Count() + " " + resourceHeader + ")",
                Items = new List<TreeViewItemModel>(),
                Expanded = false
            };
            // One leaf per resolved resource, listed in the order the manager returned them,
            // without the alphabetical sorting used for groups and exclusions.
            foreach (ResourceInfo resourceInfo in resourceInfos)
            {
                TreeViewItemModel device = new TreeViewItemModel()
                {
                    Text = resourceInfo.Name,
                };
                resources.Items.Add(device);
            }

            // The count in this heading is the number of collections, not the number of labels: 5
            // collections under 2 labels show 5 here, with 2 label nodes beneath.
            var softwareSelection = new TreeViewItemModel()
            {
                Text=GuiStrings.SOFTWARE_SELECTION + " (" + softwareCollectionMassAssignments.SoftwareCollections.Count + " " + GuiStrings.SOFTWARE_ASSIGNMENTS + ")",
                Items = new List<TreeViewItemModel>(),
                Expanded = false
            };
            foreach(var label in softwareLabels)
            {
                TreeViewItemModel softwareLabel = new TreeViewItemModel()
                {
                    Text=label,
                    Items = new List<TreeViewItemModel>()
                };
                // Leaves under each label are that label's display names, sorted; repeated display
                // names are not merged, unlike the labels themselves.
                foreach(var software in softwareCollectionMassAssignments.SoftwareCollections.Where(s => s.SoftwareLabel == label).Select(s => s.SoftwareKeyDisplayName).OrderBy(s => s).ToList())
                {
                    TreeViewItemModel singleSoftware = new TreeViewItemModel()
                    {
                        Text=software
                    };
                    softwareLabel.Items.Add(singleSoftware);
                }
                softwareSelection.Items.Add(softwareLabel);
            }
                        
            // The order of these additions is the order in which the top-level nodes appear in the
            // rendered tree.
            rootItems.Add(action);
            rootItems.Add(group);
            rootItems.Add(exceptionResources);
            rootItems.Add(resources);
            rootItems.Add(softwareSelection);

            #endregion

            summaryViewData.TreeViewItems = rootItems;
            // The same resolved set is counted again, so this number matches the
            // resulting-resource heading.
            summaryViewData.NumberOfResources = resourceInfos.Count();

            // Renders the shared summary partial under the name of the single-assignment summary
            // action instead of a view of its own.
            return PartialView(ActionSoftwareAssignmentsSummary, summaryViewData);
        }

        /// <summary>
        /// Retrieves the number of resources for software modification.
        /// </summary>
        [HttpPost]
        public ActionResult GetResourceCountFromGroup(SoftwareCollectionMassAssignmentsViewModel softwareCollectionMassAssignments)
        {
            // Resolves the same groups-minus-exclusions set as the mass summary, so the count
            // returned here matches the one shown in that summary tree.
            var resourceInfos = SoftwareManager.GetResourceInfos(softwareCollectionMassAssignments.ResourceType, softwareCollectionMassAssignments.GroupInfos, softwareCollectionMassAssignments.ExclusionResourceInfos, ZenveVikServer);
            // Only the number is returned, serialized as bare JSON.
            return Json(resourceInfos.Count(), JsonRequestBehavior.AllowGet);
        }
        
        /// <summary>
        /// Save software assignments to selected group, devices or users.
        /// </summary>
        [HttpPost]
        public ActionResult SaveSoftwareMassAssignments(SoftwareCollectionMassAssignmentsViewModel softwareCollectionMassAssignments)
        {
            // The mass model goes to the manager's save overload for groups with exclusions; its
            // RequestResultViewModel is passed through unchanged.
            RequestResultViewModel result = SoftwareManager.SaveSoftwareAssignments(softwareCollectionMassAssignments, ZenveVikServer);
            return Json(result, JsonRequestBehavior.AllowGet);
        }
        
        /// <summary>
        /// Retrieves the summary for software assignments.
        /// </summary>
        [HttpPost]
        public ActionResult SoftwareAssignmentsSummary(SoftwareCollectionAssignmentsViewModel softwareCollectionAssignments)
        {
            var summaryViewData = new SoftwareCollectionAssignmentSummaryViewModel();
            // The resource type is taken from the first selected resource, so at least one
            // resource is required; an empty list makes ElementAt throw, and a mixed list would be
            // labelled by its first entry.
            summaryViewData.ResourceType = softwareCollectionAssignments.ResourceInfos.ElementAt(0).Type;

            #region Tree structure

            string resourceHeader = string.Empty;
            string resourceListHeader = string.Empty;
            // As in the mass summary, only Device and User choose headings; other types leave them
            // empty.
            switch(summaryViewData.ResourceType)
            {
                case ResourceType.Device:
                    resourceHeader = GuiStrings.DEVICE_SELECTION;
                    resourceListHeader = GuiStrings.DEVICES;
                    break;
                case ResourceType.User:
                    resourceHeader = GuiStrings.USER_SELECTION;
                    resourceListHeader = GuiStrings.USERS;
                    break;
            }

            //Gather data from the ViewModels.
            List<string> resourceNames = softwareCollectionAssignments.ResourceInfos.Select(s => s.Name).OrderBy(s => s).ToList();
            // Labels are deduplicated and sorted to form one branch per label, exactly as in the
            // mass summary.
            List<string> softwareLabels = softwareCollectionAssignments.SoftwareCollections.Select(s => s.SoftwareLabel).Distinct().OrderBy(s => s).ToList();
            
            //Create the tree list structure for display on the Software Summary page.
            List<TreeViewItemModel> rootItems = new List<TreeViewItemModel>();

            var action = new TreeViewItemModel()
            {
                Text=GuiStrings.ACTION + ": " + ((softwareCollectionAssignments.SoftwareAction==SoftwareAction.Install) ? GuiStrings.INSTALL : GuiStrings.UNINSTALL)
            };
            
            // Without groups, the tree has only the explicitly selected resources, sorted by name,
            // under one heading with their count.
            var resources = new TreeViewItemModel()
            {
                Text = resourceHeader + " (" + resourceNames.Count + " " + resourceListHeader + ")",
                Items = new List<TreeViewItemModel>(),
                Expanded = false
            };
            foreach (string resourceName in resourceNames)
            {
                TreeViewItemModel device = new TreeViewItemModel()
                {
                    Text = resourceName,
                };
                resources.Items.Add(device);
            }

            var softwareSelection = new TreeViewItemModel()
            {
                Text=GuiStrings.SOFTWARE_SELECTION + " (" + softwareCollectionAssignments.SoftwareCollections.Count + " " + GuiStrings.SOFTWARE_ASSIGNMENTS + ")",
                Items = new List<TreeViewItemModel>(),
                Expanded = false
            };
            foreach(var label in softwareLabels)
            {
                TreeViewItemModel softwareLabel = new TreeViewItemModel()
                {
                    Text=label,
                    Items = new List<TreeViewItemModel>()
                };
                // Each label branch lists the sorted display names of its collections.
                foreach(var software in softwareCollectionAssignments.SoftwareCollections.Where(s => s.SoftwareLabel == label).Select(s => s.SoftwareKeyDisplayName).OrderBy(s => s).ToList())
                {
                    TreeViewItemModel singleSoftware = new TreeViewItemModel()
                    {
                        Text=software
                    };
                    softwareLabel.Items.Add(singleSoftware);
                }
                softwareSelection.Items.Add(softwareLabel);
            }
                        
            // Three top-level nodes here versus five in the mass summary, since there are no group
            // or exclusion branches.
            rootItems.Add(action);
            rootItems.Add(resources);
            rootItems.Add(softwareSelection);

            #endregion

            summaryViewData.TreeViewItems = rootItems;
            // Counted from the submitted resources; this equals the number of leaves under the
            // resource heading.
            summaryViewData.NumberOfResources = softwareCollectionAssignments.ResourceInfos.Count;

            // With no view name given, MVC resolves the partial by this action's own name, the
            // same view the mass summary names explicitly.
            return PartialView(summaryViewData);
        }

        /// <summary>
        /// Save software assignments to selected devices and users.
        /// </summary>
        [HttpPost]
        public ActionResult SaveSoftwareAssignments(SoftwareCollectionAssignmentsViewModel softwareCollectionAssignments)
        {
            // The single-assignment model uses the other save overload; the manager's result is
            // returned as JSON without changes.
            RequestResultViewModel result = SoftwareManager.SaveSoftwareAssignments(softwareCollectionAssignments, ZenveVikServer);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// The action to permission based access mappings defined by this controller.
        /// </summary>
        /// <returns></returns>
        protected override IEnumerable<KeyValuePair<string, string>> GetControllerPermissions()
        {
            // Every action appears twice, once with its install and once with its uninstall
            // permission; the user listing actions use the User permissions, while the count,
            // assignment view, summary and save actions are paired with the Device permissions
            // only, whichever resource type the request carries.
            var controllerPermissions = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>(ActionGetResourceCountFromGroup, "Device_InstallSoftware"),
                new KeyValuePair<string, string>(ActionGetResourceCountFromGroup, "Device_UninstallSoftware"),
                new KeyValuePair<string, string>(ActionListUserInfos, "User_InstallSoftware"),
                new KeyValuePair<string, string>(ActionListUserInfos, "User_UninstallSoftware"),
                new KeyValuePair<string, string>(ActionListUserGroupInfos, "User_InstallSoftware"),
                new KeyValuePair<string, string>(ActionListUserGroupInfos, "User_UninstallSoftware"),
                new KeyValuePair<string, string>(ActionListDeviceInfos, "Device_InstallSoftware"),
                new KeyValuePair<string, string>(ActionListDeviceInfos, "Device_UninstallSoftware"),
                new KeyValuePair<string, string>(ActionListDeviceGroupInfos, "Device_InstallSoftware"),
                new KeyValuePair<string, string>(ActionListDeviceGroupInfos, "Device_UninstallSoftware"),
                new KeyValuePair<string, string>(ActionListDeviceGroupListItems, "Device_InstallSoftware"),
                new KeyValuePair<string, string>(ActionListDeviceGroupListItems, "Device_UninstallSoftware"),
                new KeyValuePair<string, string>(ActionSoftwareCollectionAssignment, "Device_InstallSoftware"),
                new KeyValuePair<string, string>(ActionSoftwareCollectionAssignment, "Device_UninstallSoftware"),
                new KeyValuePair<string, string>(ActionListDeviceSoftwareCollections, "Device_InstallSoftware"),
                new KeyValuePair<string, string>(ActionListDeviceSoftwareCollections, "Device_UninstallSoftware"),
                new KeyValuePair<string, string>(ActionListDeviceGroupSoftwareCollections, "Device_InstallSoftware"),
                new KeyValuePair<string, string>(ActionListDeviceGroupSoftwareCollections, "Device_UninstallSoftware"),
                new KeyValuePair<string, string>(ActionListUserSoftwareCollections, "User_InstallSoftware"),
                new KeyValuePair<string, string>(ActionListUserSoftwareCollections, "User_UninstallSoftware"),
                new KeyValuePair<string, string>(ActionListUserGroupSoftwareCollections, "User_InstallSoftware"),
                new KeyValuePair<string, string>(ActionListUserGroupSoftwareCollections, "User_UninstallSoftware"),
                new KeyValuePair<string, string>(ActionSoftwareMassAssignmentsSummary, "Device_InstallSoftware"),
                new KeyValuePair<string, string>(ActionSoftwareMassAssignmentsSummary, "Device_UninstallSoftware"),
                new KeyValuePair<string, string>(ActionSoftwareAssignmentsSummary, "Device_InstallSoftware"),
                new KeyValuePair<string, string>(ActionSoftwareAssignmentsSummary, "Device_UninstallSoftware"),
                new KeyValuePair<string, string>(ActionSaveSoftwareAssignments, "Device_InstallSoftware"),
                new KeyValuePair<string, string>(ActionSaveSoftwareAssignments, "Device_UninstallSoftware"),
                new KeyValuePair<string, string>(ActionSaveSoftwareMassAssignments, "Device_InstallSoftware"),
                new KeyValuePair<string, string>(ActionSaveSoftwareMassAssignments, "Device_UninstallSoftware")
            };
            // The list is rebuilt on each call; nothing here caches it.
            return controllerPermissions;
        }

        /// <summary>
        /// Filters software collections by software label and install allocation state.
        /// </summary>
        /// <param name="collectionInfos">The software collections to filter.</param>
        /// <param name="softwareLabel">The software label to match, or null or empty for any label.</param>
        /// <param name="allocationState">The install allocation state to match, or null for any state.</param>
        /// <returns>The software collections matching the given criteria.</returns>
        private ICollection<SoftwareCollectionInfo> ListFilteredDeviceSoftwareCollections(IEnumerable<SoftwareCollectionInfo> collectionInfos, string softwareLabel, ResourceAllocationState? allocationState)
        {
            // A null or empty label applies no label filter at all.
            if (!String.IsNullOrEmpty(softwareLabel))
            {
                // Label matching is exact, case-sensitive string equality; the Where is deferred
                // and only runs when the result is materialized below.
                collectionInfos = collectionInfos.Where(x => x.SoftwareLabel == softwareLabel);
            }

            // A null allocation state applies no filter, so with both criteria absent every
            // collection passes unchanged.
            if (allocationState != null)
            {
                // The nullable state compares by value, so only collections whose install
                // allocation state equals the requested one remain.
                collectionInfos = collectionInfos.Where(x => x.InstallResourceAllocationState == allocationState);
            }

            // ToList runs the deferred filters once and gives the ICollection the callers need,
            // for example as the source of ToDataSourceResult.
            return collectionInfos.ToList();
        }

        #endregion
    }
}
