using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

using Kendo.Mvc.UI;

using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Webpage.Models.ViewModels;

using log4net;
using LangResources = Velvenor.ZenveVik.Management.Lang.Resources;
using System.Reflection;

namespace Velvenor.ZenveVik.Management.Webpage.Models.Managers
{
    public class SoftwareManager
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static ListResult<User> ListUsers(SoftwareAction softwareAction, string searchString, bool useOrToCombineSearchCriterias, IZenveVikServer zenveVikServer, [DataSourceRequest]DataSourceRequest request)
        {
            int originalPageSize = request.PageSize;
            int originalPage = request.Page;

            request.PageSize = int.MaxValue;
            request.Page = 1;

            IEnumerable<User> users;

            if (softwareAction == SoftwareAction.Install)
                users = UserManager.ListUsers(zenveVikServer, searchString, useOrToCombineSearchCriterias, request).Items.Where(u => u.InstallSoftwareActionState == PageActionState.Enabled).ToList();
            else
                users = UserManager.ListUsers(zenveVikServer, searchString, useOrToCombineSearchCriterias, request).Items.Where(u => u.UninstallSoftwareActionState == PageActionState.Enabled).ToList();

            return new ListResult<User>
            {
                Items = users.Skip((originalPage - 1) * originalPageSize).Take(originalPageSize).ToList(),
                NumItemsFiltered = users.Count()
            };
        }

        public static ICollection<UserGroupInfo> ListUserGroupInfos(IZenveVikServer zenveVikServer)
        {
            ICollection<UserGroupInfo> userGroups = UserGroupManager.ListUserGroups(zenveVikServer);

            foreach (UserGroupInfo groupInfo in userGroups)
            {
                string searchCriteria = string.Format("{0}='{1}'", Velvenor.ZenveVik.Management.Common.Users.UserFilterProperty.UserGroup.ToString(), groupInfo.Name);
                int numberOfEnabledMembers = UserManager.ListUsers(zenveVikServer, searchCriteria, false, null).Items.Where(d => d.InstallSoftwareActionState == PageActionState.Enabled).Count();
                groupInfo.NumberOfMembers = numberOfEnabledMembers;
            }

            return userGroups;
        }

        public static ListResult<DeviceInfo> ListDeviceInfos(SoftwareAction softwareAction, string searchString, string deviceGroup, bool useOrToCombineSearchCriterias, IZenveVikServer zenveVikServer, [DataSourceRequest]DataSourceRequest request)
        {
            deviceGroup = deviceGroup.Trim();
            if (!string.IsNullOrEmpty(deviceGroup))
                searchString = searchString + " DeviceGroup='" + deviceGroup + "'";

            int originalPageSize = request.PageSize;
            int originalPage = request.Page;

            request.PageSize = int.MaxValue;
            request.Page = 1;

            ListResult<DeviceInfo> deviceList = DeviceManager.ListDeviceInfos(zenveVikServer, searchString, useOrToCombineSearchCriterias, request);
            IEnumerable<DeviceInfo> source;
            if (softwareAction == SoftwareAction.Install)
                source = deviceList.Items.Where(d => d.InstallSoftwareActionState == PageActionState.Enabled);
            else
                source = deviceList.Items.Where(d => d.UninstallSoftwareActionState == PageActionState.Enabled);

            return new ListResult<DeviceInfo>
            {
                Items = source.Skip((originalPage - 1) * originalPageSize).Take(originalPageSize).ToList(),
                NumItemsFiltered = source.Count()
            };
        }

        public static ICollection<DeviceGroupInfo> ListDeviceGroupInfos(IZenveVikServer zenveVikServer)
        {
            ICollection<DeviceGroupInfo> deviceGroups = DeviceGroupManager.ListDeviceGroups(zenveVikServer);

            foreach (DeviceGroupInfo groupInfo in deviceGroups)
            {
                string searchCriteria = string.Format("{0}='{1}'", Velvenor.ZenveVik.Management.Common.Devices.DeviceFilterProperty.DeviceGroup.ToString(), groupInfo.Name);
                int numberOfEnabledMembers = DeviceManager.ListDeviceInfos(zenveVikServer, searchCriteria, false, null).Items.Where(d => d.InstallSoftwareActionState == PageActionState.Enabled).Count();
                groupInfo.NumberOfMembers = numberOfEnabledMembers;
            }

            return deviceGroups;
        }


        public static ICollection<DropDownListItem> ListDeviceGroupListItems(IZenveVikServer zenveVikServer)
        {
            return DeviceGroupManager.ListDeviceGroups(zenveVikServer).OrderBy(x => x.Name).Select(x => new DropDownListItem() { Text = x.Name, Value = x.Name }).ToList();
        }

        public static IEnumerable<string> ListSoftwareLabels(ResourceType resourceType, IZenveVikServer zenveVikServer)
        {
            MemberType memberType;
            if (resourceType == ResourceType.Device)
                memberType = MemberType.Device;
            else
                memberType = MemberType.User;

            return zenveVikServer.SoftwareManager.ListSoftwareCollectionTypes(memberType.ConvertToServiceEnum()).Select(x => x.SoftwareLabel);
        }

        public static ICollection<ResourceInfo> GetResourceInfos(ResourceType resourceType, IEnumerable<ResourceGroupBase> groupInfos, IEnumerable<ResourceInfo> exceptionResourceInfos, IZenveVikServer zenveVikServer)
        {
            string searchCriteria = GetSearchFilter(resourceType == ResourceType.Device ? Common.Devices.DeviceFilterProperty.DeviceGroup.ToString() : Common.Users.UserFilterProperty.UserGroup.ToString(), groupInfos.Select(x => x.Name));

            IEnumerable<ResourceInfo> resourceList = null;
            if (resourceType == ResourceType.Device)
                resourceList = DeviceManager.ListDeviceInfos(zenveVikServer, searchCriteria, true, null).Items.Where(d => d.InstallSoftwareActionState == PageActionState.Enabled)
                    .Select(d => new ResourceInfo { ID = d.ID, Name = d.Name, Type = resourceType }).Where(r => !exceptionResourceInfos.Contains(r));
            else //eq to userList
                resourceList = UserManager.ListUsers(zenveVikServer, searchCriteria, true, null).Items.Where(d => d.InstallSoftwareActionState == PageActionState.Enabled)
                    .Select(u => new ResourceInfo { ID = u.ID, Name = u.UniqueUserName, Type = resourceType }).Where(r => !exceptionResourceInfos.Contains(r));

            return resourceList.OrderBy(x => x.Name).ToList();
        }

        public static ICollection<ResourceInfo> GetUserResourceInfos(ResourceType resourceType, IEnumerable<ResourceGroupBase> groupInfos, IEnumerable<ResourceInfo> exceptionResourceInfos, IZenveVikServer zenveVikServer)
        {
            string searchCriteria = GetSearchFilter(Common.Users.UserFilterProperty.UserGroup.ToString(), groupInfos.Select(x => x.Name));

            var resourceList = UserManager.ListUsers(zenveVikServer, searchCriteria, true, null).Items.Where(d => d.InstallSoftwareActionState == PageActionState.Enabled)
                .Select(d => new ResourceInfo { ID = d.ID, Name = d.UniqueUserName, Type = resourceType }).Where(r => !exceptionResourceInfos.Contains(r));

            return resourceList.ToList();
        }

        public static ICollection<SoftwareCollectionInfo> ListSoftwareCollectionInfos(ResourceType resourceType, IEnumerable<ResourceGroupBase> groupInfos, IEnumerable<ResourceInfo> exceptionResourceInfos, SoftwareAction softwareAction,
            IZenveVikServer zenveVikServer)
        {
            ICollection<ResourceInfo> resources = null;

            if (resourceType == ResourceType.Device)
                resources = GetResourceInfos(resourceType, groupInfos, exceptionResourceInfos, zenveVikServer);
            else if (resourceType == ResourceType.User)
                resources = GetUserResourceInfos(resourceType, groupInfos, exceptionResourceInfos, zenveVikServer);

            return ListSoftwareCollectionInfos(resourceType, resources, softwareAction, zenveVikServer);
        }

        public static ICollection<SoftwareCollectionInfo> ListSoftwareCollectionInfos(ResourceType resourceType, IEnumerable<ResourceInfo> resourceInfos,
            SoftwareAction softwareAction, IZenveVikServer zenveVikServer)
        {
            MemberType memberType = GetMemberTypeByResourceType(resourceType);

            //convert the resource infos to service object
            List<Common.ResourceInfo> resourceInfosForService = new List<Common.ResourceInfo>();
            if (resourceInfos != null)
            {
                foreach (ResourceInfo resourceInfo in resourceInfos)
                {
                    resourceInfosForService.Add(resourceInfo.ConvertToServiceObject());
                }
            }

            IEnumerable<Common.Software.SoftwareCollectionInfo> serviceObjects;

            //when the SoftwareAction is Install, return the resource which contains the InstallCollectionID only, similarly to the Uninstall
            if (softwareAction == SoftwareAction.Install)
                serviceObjects = zenveVikServer.SoftwareManager.ListSoftwareCollectionInfos(memberType.ConvertToServiceEnum(), resourceInfosForService).Where(sw => !string.IsNullOrEmpty(sw.InstallCollectionID));
            else
                serviceObjects = zenveVikServer.SoftwareManager.ListSoftwareCollectionInfos(memberType.ConvertToServiceEnum(), resourceInfosForService).Where(sw => !string.IsNullOrEmpty(sw.UninstallCollectionID));

            List<SoftwareCollectionInfo> softwareInfos = new List<SoftwareCollectionInfo>();
            foreach (Common.Software.SoftwareCollectionInfo serviceObject in serviceObjects)
            {
                softwareInfos.Add(SoftwareCollectionInfo.ConvertFromServiceObject(serviceObject));
            }

            return softwareInfos;
        }

        public static RequestResultViewModel SaveSoftwareAssignments(SoftwareCollectionMassAssignmentsViewModel softwareMassAssignments, IZenveVikServer zenveVikServer)
        {
            ICollection<ResourceInfo> resourceInfos = GetResourceInfos(softwareMassAssignments.ResourceType,
                softwareMassAssignments.GroupInfos, softwareMassAssignments.ExclusionResourceInfos, zenveVikServer);

            SoftwareCollectionAssignmentsViewModel softwareAssignments = new SoftwareCollectionAssignmentsViewModel
            {
                ResourceInfos = resourceInfos,
                SoftwareCollections = softwareMassAssignments.SoftwareCollections,
                SoftwareAction = softwareMassAssignments.SoftwareAction
            };

            return SaveSoftwareAssignments(softwareAssignments, zenveVikServer);
        }

        public static RequestResultViewModel SaveSoftwareAssignments(SoftwareCollectionAssignmentsViewModel softwareAssignments, IZenveVikServer zenveVikServer)
        {
            RequestResultViewModel requestResult = new RequestResultViewModel();

            //product the assignments
            List<SoftwareCollectionAssignment> softwareCollectionAssignments = new List<SoftwareCollectionAssignment>();
            foreach (var resourceInfo in softwareAssignments.ResourceInfos)
            {
                foreach (var software in softwareAssignments.SoftwareCollections)
                {
                    SoftwareCollectionAssignment assignment = new SoftwareCollectionAssignment
                    {
                        ResourceInfo = resourceInfo,
                        SoftwareKey = software.SoftwareKey,
                        SoftwareKeyDisplayName = software.SoftwareKeyDisplayName,
                        SoftwareLabel = software.SoftwareLabel,
                        MemberType = software.MemberType,
                        InstallCollectionID = software.InstallCollectionID,
                        UninstallCollectionID = software.UninstallCollectionID,
                        SoftwareAction = softwareAssignments.SoftwareAction
                    };
                    softwareCollectionAssignments.Add(assignment);
                }
            }

            //convert these assignments to service assignments
            List<Common.Software.SoftwareCollectionAssignment> serviceAssignments = new List<Common.Software.SoftwareCollectionAssignment>();
            foreach (var softwareCollectionAssignment in softwareCollectionAssignments)
            {
                serviceAssignments.Add(softwareCollectionAssignment.ConvertToServiceObject());
            }

            //send them to the service
            try
            {
                zenveVikServer.SoftwareManager.UpdateSoftwareCollections(serviceAssignments);

                requestResult.Status = RequestResultState.Success;
                requestResult.Message = string.Format(LangResources.GuiStrings.WAS_SAVED_SUCCESSFULLY, LangResources.GuiStrings.SOFTWARE_ASSIGNMENTS);
            }
            catch (Velvenor.ZenveVik.Management.Common.EcmServerException ex)
            {
                requestResult.Status = RequestResultState.Error;
                requestResult.Message = string.Format(LangResources.GuiStrings.AN_ERROR_OCCURRED_WHEN_TRYING_TO_SAVE, LangResources.GuiStrings.SOFTWARE_ASSIGNMENTS);

                string exceptionMessage = LangResources.ExceptionStrings.ResourceManager.GetString(ex.ErrorCode);
                requestResult.ErrorMessage = (!string.IsNullOrEmpty(exceptionMessage)) ? exceptionMessage : ex.ErrorCode;

                Log.Warn(requestResult.Message, ex);
            }
            catch (Exception ex)
            {
                requestResult.Status = RequestResultState.Error;
                requestResult.Message = string.Format(LangResources.GuiStrings.AN_ERROR_OCCURRED_WHEN_TRYING_TO_SAVE, LangResources.GuiStrings.SOFTWARE_ASSIGNMENTS);
                requestResult.ErrorMessage = LangResources.ExceptionStrings.UNKNOWN_ERROR;

                Log.Error(requestResult.Message, ex);
            }

            return requestResult;
        }


        private static MemberType GetMemberTypeByResourceType(ResourceType resourceType)
        {
            if (resourceType == ResourceType.Device)
                return MemberType.Device;

            return MemberType.User;
        }

        private static string GetSearchFilter(string searchProperty, IEnumerable<string> searchKeys)
        {
            string searchCriteria = null;

            foreach (string key in searchKeys)
            {
                searchCriteria = string.IsNullOrEmpty(searchCriteria) ? string.Format("{0}='{1}'", searchProperty, key) : string.Format("{0} {1}='{2}'", searchCriteria, searchProperty, key);
            }

            return searchCriteria;
        }
    }
}
