/*
 * Builds every script and style bundle the site serves, each under its own virtual path, and
 * registers them in a BundleCollection. Each private static property creates a new list of new
 * Bundle objects on every read, grouped by page area: base libraries, shared site scripts,
 * per-area view-model scripts, and stylesheets. RegisterBundles reads each property once, after
 * resetting the collection's ignore list, and adds every bundle it returns. Within a bundle, files
 * are concatenated in Include order, so a script that uses another must be included after it.
 */
using System.Collections.Generic;
using System.Web.Optimization;
using System;

namespace Velvenor.ZenveVik.Management.Webpage
{
    public class BundleConfig
    {
        /// <summary>
        /// jQuery and Kendo sit in separate bundles. Kendo UI is built on jQuery, so a page must
        /// emit ~/bundles/Jquery before ~/bundles/Kendo.
        /// </summary>
        private static List<Bundle> BaseScripts
        {
            get
            {
                List<Bundle> bundles = new List<Bundle>();

                Bundle jQuery = new ScriptBundle("~/bundles/Jquery")
                    .Include("~/Scripts/kendo/2018.3.1017/jquery.min.js");
                bundles.Add(jQuery);


                // kendo.aspnetmvc.min.js is the client part of the Kendo MVC wrappers and needs
                // the core Kendo script already loaded, so it follows kendo.all.min.js. jszip and
                // the modernizr build are appended after both in the same response.
                Bundle kendo = new ScriptBundle("~/bundles/Kendo")
                    .Include("~/Scripts/kendo/2018.3.1017/kendo.all.min.js")
                    .Include("~/Scripts/kendo/2018.3.1017/kendo.aspnetmvc.min.js")
                    .Include("~/Scripts/kendo/2018.3.1017/jszip.min.js")
                    .Include("~/Scripts/kendo.modernizr.custom.js");
                bundles.Add(kendo);

                return bundles;
            }
        }

        private static List<Bundle> ZenveVikScripts
        {
            get
            {
                List<Bundle> bundles = new List<Bundle>();

                // Files in a bundle are emitted in Include order. The enums and common helpers
                // come before the Velvenor UI and Uuid scripts, which may depend on them.
                Bundle zenveVik = new ScriptBundle("~/bundles/ZenveVik")
                    .Include("~/Scripts/spinners/spinners.min.js")
                    .Include("~/Scripts/tipped/tipped.js")
                    .Include("~/Scripts/tipped/tipped.custom.js")
                    .Include("~/Scripts/contextMenu/jquery.contextMenu.js")
                    .Include("~/Scripts/contextMenu/jquery.ui.position.js")
                    .Include("~/Scripts/TypeScript/Enums/PageActionState.js")
                    .Include("~/Scripts/TypeScript/Enums/ResourceType.js")
                    .Include("~/Scripts/TypeScript/Enums/SoftwareAction.js")
                    .Include("~/Scripts/TypeScript/Common/ProcessArray.js")
                    .Include("~/Scripts/TypeScript/Common/Replace.js")
                    .Include("~/Scripts/TypeScript/Common/RequestHandler.js")
                    .Include("~/Scripts/velvenor/common.js")
                    .Include("~/Scripts/TypeScript/Velvenor.UI.Windows.js")
                    .Include("~/Scripts/TypeScript/Velvenor.Common.Uuid.js");
                // The input bundle below starts with jquery.validate.min.js, so the unobtrusive
                // and validation scripts after it find the plugin already defined. The plugin
                // itself still relies on the separate jQuery bundle being loaded first.
                bundles.Add(zenveVik);

                // needed for jquery plugin 'validate.js'
                Bundle zenveVikInput = new ScriptBundle("~/bundles/ZenveVik/Input")
                    .Include("~/Scripts/jquery.validate.min.js")
                    .Include("~/Scripts/velvenor/jquery.validate.unobtrusive.custom.js")
                    .Include("~/Scripts/velvenor/validation.js")
                    .Include("~/Scripts/jquery.maskedinput.min.js")
                    .Include("~/Scripts/velvenor/wizard.js")
                    .Include("~/Scripts/velvenor/dialog.js")
                    .Include("~/Scripts/velvenor/progress.js");
                bundles.Add(zenveVikInput);

                return bundles;
            }
        }

        /// <summary>
        /// The device area has two bundles: a base one holding only device.js, and an Index bundle
        /// that puts the context menu, software.js and SoftwareAssignment.js ahead of the Index
        /// view model.
        /// </summary>
        private static List<Bundle> ZenveVikDeviceScripts
        {
            get
            {
                List<Bundle> bundles = new List<Bundle>();

                Bundle zenveVikDevice = new ScriptBundle("~/bundles/ZenveVik/Device")
                    .Include("~/Scripts/velvenor/device.js");
                bundles.Add(zenveVikDevice);

                // software.js and SoftwareAssignment.js also appear in User/Index and in all three
                // detail-state bundles, and the context menu script in those three as well. An
                // edit to any of these files reaches every page that uses those bundles.
                Bundle zenveVikDeviceIndex = new ScriptBundle("~/bundles/ZenveVik/Device/Index")
                    .Include("~/Scripts/TypeScript/ViewModels/Device/Velvenor.Device.ContextMenu.js")
                    .Include("~/Scripts/velvenor/software.js")
                    .Include("~/Scripts/TypeScript/ViewModels/Software/SoftwareAssignment.js")
                    .Include("~/Scripts/TypeScript/ViewModels/Device/Index.js");
                bundles.Add(zenveVikDeviceIndex);

                return bundles;
            }
        }

        /// <summary>
        /// The user area has no base bundle. User/Index repeats the software assignment scripts
        /// before its view model, and User/Edit holds only its own view model.
        /// </summary>
        private static List<Bundle> ZenveVikUserScripts
        {
            get
            {
                List<Bundle> bundles = new List<Bundle>();

                Bundle zenveVikUserIndex = new ScriptBundle("~/bundles/ZenveVik/User/Index")
                    .Include("~/Scripts/velvenor/software.js")
                    .Include("~/Scripts/TypeScript/ViewModels/Software/SoftwareAssignment.js")
                    .Include("~/Scripts/TypeScript/ViewModels/User/Index.js");
                bundles.Add(zenveVikUserIndex);

                Bundle zenveVikUserEdit = new ScriptBundle("~/bundles/ZenveVik/User/Edit")
                    .Include("~/Scripts/TypeScript/ViewModels/User/Edit.js");
                bundles.Add(zenveVikUserEdit);

                return bundles;
            }
        }

        private static List<Bundle> ZenveVikDeviceImportScripts
        {
            get
            {
                List<Bundle> bundles = new List<Bundle>();

                // The virtual path has no "/Index" or "/Progress" suffix, so views reference it as
                // "~/bundles/ZenveVik/DeviceImport".
                Bundle zenveVikDeviceImportProgress = new ScriptBundle("~/bundles/ZenveVik/DeviceImport")
                    .Include("~/Scripts/TypeScript/ViewModels/DeviceImport/ImportProgress.js");
                bundles.Add(zenveVikDeviceImportProgress);

                return bundles;
            }
        }

        private static List<Bundle> ZenveVikDeviceGroupScripts
        {
            get
            {
                List<Bundle> bundles = new List<Bundle>();

                // The path ends at DeviceGroup even though the only file is Index.js, so views use
                // ~/bundles/ZenveVik/DeviceGroup.
                Bundle zenveVikDeviceGroupIndex = new ScriptBundle("~/bundles/ZenveVik/DeviceGroup")
                    .Include("~/Scripts/TypeScript/ViewModels/DeviceGroup/Index.js");
                bundles.Add(zenveVikDeviceGroupIndex);

                return bundles;
            }
        }

        private static List<Bundle> ZenveVikUserGroupScripts
        {
            get
            {
                List<Bundle> bundles = new List<Bundle>();

                // Like DeviceGroup, this path has no /Index suffix for its single Index.js file.
                Bundle zenveVikUserGroupIndex = new ScriptBundle("~/bundles/ZenveVik/UserGroup")
                    .Include("~/Scripts/TypeScript/ViewModels/UserGroup/Index.js");
                bundles.Add(zenveVikUserGroupIndex);

                return bundles;
            }
        }

        /// <summary>
        /// The layout matches the device area: deviceType.js is in the unsuffixed base bundle, and
        /// the Index and Edit view models are in separate bundles. Adding a file to one of these
        /// bundles does not place it in the others.
        /// </summary>
        private static List<Bundle> ZenveVikDeviceTypeScripts
        {
            get
            {
                List<Bundle> bundles = new List<Bundle>();

                Bundle zenveVikDeviceType = new ScriptBundle("~/bundles/ZenveVik/DeviceType")
                    .Include("~/Scripts/velvenor/deviceType.js");
                bundles.Add(zenveVikDeviceType);

                Bundle zenveVikDeviceTypeIndex = new ScriptBundle("~/bundles/ZenveVik/DeviceType/Index")
                    .Include("~/Scripts/TypeScript/ViewModels/DeviceType/Index.js");
                bundles.Add(zenveVikDeviceTypeIndex);

                Bundle zenveVikDeviceTypeEdit = new ScriptBundle("~/bundles/ZenveVik/DeviceType/Edit")
                    .Include("~/Scripts/TypeScript/ViewModels/DeviceType/Edit.js");
                bundles.Add(zenveVikDeviceTypeEdit);

                return bundles;
            }
        }

        private static List<Bundle> ZenveVikSoftwareCollectionGroupScripts
        {
            get
            {
                List<Bundle> bundles = new List<Bundle>();

                // The path is unsuffixed although the file is Index.js, the same pattern as
                // DeviceGroup and UserGroup.
                Bundle zenveVikSoftwareCollectionGroupIndex = new ScriptBundle("~/bundles/ZenveVik/SoftwareCollectionGroup")
                    .Include("~/Scripts/TypeScript/ViewModels/SoftwareCollectionGroup/Index.js");
                bundles.Add(zenveVikSoftwareCollectionGroupIndex);

                return bundles;
            }
        }

        /// <summary>
        /// Common.js sits alone in the unsuffixed SoftwareCollectionType bundle. The Index, Edit
        /// and Delete bundles each hold only their own view model file.
        /// </summary>
        private static List<Bundle> ZenveVikSoftwareCollectionTypeScripts
        {
            get
            {
                List<Bundle> bundles = new List<Bundle>();

                Bundle zenveVikSoftwareCollectionTypeCommon = new ScriptBundle("~/bundles/ZenveVik/SoftwareCollectionType")
                    .Include("~/Scripts/TypeScript/ViewModels/SoftwareCollectionType/Common.js");
                bundles.Add(zenveVikSoftwareCollectionTypeCommon);

                Bundle zenveVikSoftwareCollectionTypeIndex = new ScriptBundle("~/bundles/ZenveVik/SoftwareCollectionType/Index")
                    .Include("~/Scripts/TypeScript/ViewModels/SoftwareCollectionType/Index.js");
                bundles.Add(zenveVikSoftwareCollectionTypeIndex);

                Bundle zenveVikSoftwareCollectionTypeEdit = new ScriptBundle("~/bundles/ZenveVik/SoftwareCollectionType/Edit")
                    .Include("~/Scripts/TypeScript/ViewModels/SoftwareCollectionType/Edit.js");
                bundles.Add(zenveVikSoftwareCollectionTypeEdit);

                Bundle zenveVikSoftwareCollectionTypeDelete = new ScriptBundle("~/bundles/ZenveVik/SoftwareCollectionType/Delete")
                    .Include("~/Scripts/TypeScript/ViewModels/SoftwareCollectionType/Delete.js");
                bundles.Add(zenveVikSoftwareCollectionTypeDelete);

                return bundles;
            }
        }

        /// <summary>
        /// profile.js goes in the base Profile bundle. The Index view model and the
        /// ActiveDirectoryGroupBrowser view model each get their own bundle.
        /// </summary>
        private static List<Bundle> ZenveVikProfileScripts
        {
            get
            {
                List<Bundle> bundles = new List<Bundle>();

                Bundle zenveVikProfile = new ScriptBundle("~/bundles/ZenveVik/Profile")
                    .Include("~/Scripts/velvenor/profile.js");
                bundles.Add(zenveVikProfile);

                Bundle zenveVikProfileIndex = new ScriptBundle("~/bundles/ZenveVik/Profile/Index")
                    .Include("~/Scripts/TypeScript/ViewModels/Profile/Index.js");
                bundles.Add(zenveVikProfileIndex);

                Bundle zenveVikProfileActiveDirectoryGroupBrowser = new ScriptBundle("~/bundles/ZenveVik/Profile/ActiveDirectoryGroupBrowser")
                    .Include("~/Scripts/TypeScript/ViewModels/Profile/ActiveDirectoryGroupBrowser.js");
                bundles.Add(zenveVikProfileActiveDirectoryGroupBrowser);

                return bundles;
            }
        }

        private static List<Bundle> ZenveVikJobScripts
        {
            get
            {
                List<Bundle> bundles = new List<Bundle>();

                // JobQueueState.js is included only in this bundle, not in the shared bundle with
                // the other enums, and it comes ahead of the Job Index view model that follows it.
                Bundle zenveVikJobIndex = new ScriptBundle("~/bundles/ZenveVik/Job/Index")
                    .Include("~/Scripts/TypeScript/Enums/JobQueueState.js")
                    .Include("~/Scripts/TypeScript/ViewModels/Job/Index.js");
                bundles.Add(zenveVikJobIndex);

                return bundles;
            }
        }

        /// <summary>
        /// The context menu and the detail-state model come before software.js and
        /// SoftwareAssignment.js. The Staging and Software detail-state bundles below follow the
        /// same layout, each with its own model files.
        /// </summary>
        private static List<Bundle> ZenveVikWindowsUpdateDetailStateScripts
        {
            get
            {
                List<Bundle> bundles = new List<Bundle>();

                Bundle zenveVikWindowsUpdateDetailState = new ScriptBundle("~/bundles/ZenveVik/WindowsUpdateDetailState")
                    .Include("~/Scripts/TypeScript/ViewModels/Device/Velvenor.Device.ContextMenu.js")
                    .Include("~/Scripts/TypeScript/Models/ViewModels/WindowsUpdateDetailState/WindowsUpdateDetailState.js")
                    .Include("~/Scripts/velvenor/software.js")
                    .Include("~/Scripts/TypeScript/ViewModels/Software/SoftwareAssignment.js");

                bundles.Add(zenveVikWindowsUpdateDetailState);

                return bundles;
            }
        }

        private static List<Bundle> ZenveVikStagingDetailStateScripts
        {
            get
            {
                List<Bundle> bundles = new List<Bundle>();

                Bundle zenveVikStagingDetailState = new ScriptBundle("~/bundles/ZenveVik/StagingDetailState")
                    .Include("~/Scripts/TypeScript/ViewModels/Device/Velvenor.Device.ContextMenu.js")
                    .Include("~/Scripts/TypeScript/Models/ViewModels/StagingDetailState/StagingDetailState.js")
                    .Include("~/Scripts/velvenor/software.js")
                    .Include("~/Scripts/TypeScript/ViewModels/Software/SoftwareAssignment.js");

                bundles.Add(zenveVikStagingDetailState);

                return bundles;
            }
        }

        /// <summary>
        /// The enforcement-state enum, the user-device relation model and the deployment-type view
        /// models all come before SoftwareDetailState.js in the concatenated output. The software
        /// assignment scripts close the bundle, as in the other detail-state bundles.
        /// </summary>
        private static List<Bundle> ZenveVikSoftwareDetailStateScripts
        {
            get
            {
                List<Bundle> bundles = new List<Bundle>();

                Bundle zenveVikSoftwareDetailState = new ScriptBundle("~/bundles/ZenveVik/SoftwareDetailState")
                    .Include("~/Scripts/TypeScript/ViewModels/Device/Velvenor.Device.ContextMenu.js")
                    .Include("~/Scripts/TypeScript/Enums/DeploymentEnforcementState.js")
                    .Include("~/Scripts/TypeScript/Models/UserDeviceRelation.js")
                    .Include("~/Scripts/TypeScript/Models/ViewModels/SoftwareDetailState/DeploymentTypeStateDetailView.js")
                    .Include("~/Scripts/TypeScript/Models/ViewModels/SoftwareDetailState/DeploymentTypeStateRequestModel.js")
                    .Include("~/Scripts/TypeScript/Models/ViewModels/SoftwareDetailState/DeploymentTypeTabItemViewModel.js")
                    .Include("~/Scripts/TypeScript/Models/ViewModels/SoftwareDetailState/DeploymentTypeTabStripViewModel.js")
                    .Include("~/Scripts/TypeScript/Models/ViewModels/SoftwareDetailState/SoftwareAssignmentStateInfo.js")
                    .Include("~/Scripts/TypeScript/Models/ViewModels/SoftwareDetailState/SoftwareDetailState.js")
                    .Include("~/Scripts/velvenor/software.js")
                    .Include("~/Scripts/TypeScript/ViewModels/Software/SoftwareAssignment.js");

                bundles.Add(zenveVikSoftwareDetailState);

                return bundles;
            }
        }

        /// <summary>
        /// Each style bundle's virtual path lies in the same folder as the files it includes. That
        /// way, relative url() references inside the CSS still resolve to that folder when the
        /// combined bundle is served.
        /// </summary>
        private static List<Bundle> BaseStyles
        {
            get
            {
                List<Bundle> bundles = new List<Bundle>();

                // kendo.custom.css comes after the common and dataviz sheets. When selectors have
                // equal specificity, its rules win by cascade order.
                Bundle kendo = new StyleBundle("~/Content/kendo/2018.3.1017/Base")
                    .Include("~/Content/kendo/2018.3.1017/kendo.common.min.css")
                    .Include("~/Content/kendo/2018.3.1017/kendo.dataviz.min.css")
                    .Include("~/Content/kendo/2018.3.1017/kendo.custom.css");
                bundles.Add(kendo);

                // tipped-custom.css follows tipped.css for the same cascade reason. Moving it
                // earlier would let the base tooltip rules override the custom ones.
                Bundle themeDefaultBase = new StyleBundle("~/Content/Themes/Default/Base")
                    .Include("~/Content/Themes/Default/Site.css")
                    .Include("~/Content/Themes/Default/main.css")
                    .Include("~/Content/Themes/Default/buttons.css")
                    .Include("~/Content/Themes/Default/icons.css")
                    .Include("~/Content/Themes/Default/states.css")
                    .Include("~/Content/Themes/Default/tipped.css")
                    .Include("~/Content/Themes/Default/tipped-custom.css")
                    .Include("~/Content/Themes/Default/jquery.contextMenu.css");
                bundles.Add(themeDefaultBase);

                return bundles;
            }
        }

        /// <summary>
        /// The software state and detail state sheets are kept out of the base theme bundle. Only
        /// pages that render these paths get them.
        /// </summary>
        private static List<Bundle> ZenveVikSoftwareStateStyles
        {
            get
            {
                List<Bundle> bundles = new List<Bundle>();

                Bundle zenveVikSoftwareState = new StyleBundle("~/Content/Themes/Default/SoftwareState")
                    .Include("~/Content/Themes/Default/software-state.css");
                bundles.Add(zenveVikSoftwareState);

                return bundles;
            }
        }

        private static List<Bundle> ZenveVikDetailStateStyles
        {
            get
            {
                List<Bundle> bundles = new List<Bundle>();

                Bundle zenveVikDetailState = new StyleBundle("~/Content/Themes/Default/DetailState")
                    .Include("~/Content/Themes/Default/detail-state.css");
                bundles.Add(zenveVikDetailState);

                return bundles;
            }
        }

        /// <summary>
        /// Fills the given collection with every bundle defined above. Bundles are looked up later
        /// by virtual path, so the order of the Add calls does not set the order in which a page
        /// loads them.
        /// </summary>
        public static void RegisterBundles(BundleCollection bundles)
        {
            // Clear drops any patterns the collection already held, leaving only the three below.
            // With no *.min.js or *.min.css pattern present, the explicitly included minified
            // files are kept whether or not optimizations are enabled.
            bundles.IgnoreList.Clear();
            bundles.IgnoreList.Ignore("*.intellisense.js");
            bundles.IgnoreList.Ignore("*-vsdoc.js");
            // *.debug.js files are excluded with OptimizationMode.Always, that is, in both debug
            // and optimized modes. The two patterns above use the overload without a mode
            // argument.
            bundles.IgnoreList.Ignore("*.debug.js", OptimizationMode.Always);

            // Every virtual path across these groups is distinct, so no two bundles added here
            // share a path.
            BaseScripts.ForEach(b => bundles.Add(b));
            ZenveVikScripts.ForEach(b => bundles.Add(b));
            ZenveVikDeviceScripts.ForEach(b => bundles.Add(b));
            ZenveVikUserScripts.ForEach(b => bundles.Add(b));
            ZenveVikDeviceImportScripts.ForEach(b => bundles.Add(b));
            ZenveVikDeviceGroupScripts.ForEach(b => bundles.Add(b));
            ZenveVikUserGroupScripts.ForEach(b => bundles.Add(b));
            ZenveVikDeviceTypeScripts.ForEach(b => bundles.Add(b));
            ZenveVikJobScripts.ForEach(b => bundles.Add(b));
            ZenveVikProfileScripts.ForEach(b => bundles.Add(b));
            ZenveVikSoftwareCollectionGroupScripts.ForEach(b => bundles.Add(b));
            ZenveVikSoftwareCollectionTypeScripts.ForEach(b => bundles.Add(b));
            ZenveVikSoftwareDetailStateScripts.ForEach(b => bundles.Add(b));
            ZenveVikStagingDetailStateScripts.ForEach(b => bundles.Add(b));
            ZenveVikWindowsUpdateDetailStateScripts.ForEach(b => bundles.Add(b));

            // Style bundles come last. As StyleBundle objects they are minified as CSS, not
            // JavaScript, when optimizations are on.
            BaseStyles.ForEach(b => bundles.Add(b));
            ZenveVikSoftwareStateStyles.ForEach(b => bundles.Add(b));
            ZenveVikDetailStateStyles.ForEach(b => bundles.Add(b));
        }
    }
}
