/*
 * Builds a DeploymentTypeStateDetailViewModel by hand from the posted form of the current request,
 * as an IModelBinder. BindModel reads each value under a key built from a property name returned
 * by PropertyNameGetter, parses it where needed, and fills both the view model and a fresh
 * SoftwareDeploymentDTState that it owns. Every field is read in its own try block, so a missing
 * or malformed value resets only that field to a fallback and does not stop the others from
 * binding.
 */
using Velvenor.ZenveVik.Management.Common.Software;
using Velvenor.ZenveVik.Management.Webpage.Helpers;
using System;
using System.Web.Mvc;

namespace Velvenor.ZenveVik.Management.Webpage.Areas.UserDevice.Models
{
    /// <summary>
    /// Plain data holder; the binder below fills every property from the posted form.
    /// </summary>
    public class DeploymentTypeStateDetailViewModel
    {
        public DeploymentTypeStateDetailViewModel()
        {

        }

        public String DetailViewElementID { get; set; }
        public String DetailViewName { get; set; }
        public String DetailViewContent { get; set; }
        public SoftwareDeploymentDTState DeploymentTypeState { get; set; }
    }

    public class DeploymentTypeStateDetailViewModelBinder : IModelBinder
    {
        /// <summary>
        /// Reads the request directly through controllerContext instead of bindingContext, so keys
        /// carry no model prefix: top-level fields use the bare property name and state fields use
        /// the form Name[Property].
        /// </summary>
        public object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            DeploymentTypeStateDetailViewModel viewModel = new DeploymentTypeStateDetailViewModel();
            // The nested state is created up front so every branch below, including the catch
            // fallbacks, can assign into it.
            viewModel.DeploymentTypeState = new SoftwareDeploymentDTState();
            var form = controllerContext.HttpContext.Request;


            //load DetailViewElementID

            try
            {
                string defTypeElementIDName = PropertyNameGetter.GetPropertyName<DeploymentTypeStateDetailViewModel, string>(s => s.DetailViewElementID);
                // NameValueCollection.Get returns null for an absent key, so a missing field
                // yields null without reaching the catch.
                viewModel.DetailViewElementID = form.Form.Get(defTypeElementIDName);
            }
            catch
            {
                viewModel.DetailViewElementID = null;
            }

            //load DetailViewName
            try
            {
                string defTypeDetailViewName = PropertyNameGetter.GetPropertyName<DeploymentTypeStateDetailViewModel, string>(s => s.DetailViewName);
                viewModel.DetailViewName = form.Form.Get(defTypeDetailViewName);
            }
            catch
            {
                viewModel.DetailViewName = null;
            }

            //prepare binding

            string nameOfDeploymentDTState = PropertyNameGetter.GetPropertyName<DeploymentTypeStateDetailViewModel, SoftwareDeploymentDTState>(s => s.DeploymentTypeState);

            // The prefix is computed outside any try block, so an exception from it propagates out
            // of BindModel. Each key below has the shape prefix[Property]; if PropertyNameGetter
            // returns the plain property names, the exit code is read from
            // DeploymentTypeState[ExitCode].
            try
            {
                string NameOfDefDTName = nameOfDeploymentDTState+"[" + PropertyNameGetter.GetPropertyName<SoftwareDeploymentDTState, string>(s => s.DeploymentTypeName)+"]";
                viewModel.DeploymentTypeState.DeploymentTypeName = form.Form.Get(NameOfDefDTName);
            }
            catch
            {
                viewModel.DeploymentTypeState.DeploymentTypeName = null;
            }


            try
            {
                string NameOfDefDTName = nameOfDeploymentDTState + "[" + PropertyNameGetter.GetPropertyName<SoftwareDeploymentDTState, string>(s => s.DeploymentTypeModelName) + "]";
                viewModel.DeploymentTypeState.DeploymentTypeModelName = form.Form.Get(NameOfDefDTName);
            }
            catch
            {
                viewModel.DeploymentTypeState.DeploymentTypeModelName = null;
            }

            try
            {
                string NameOfDefDTName = nameOfDeploymentDTState + "[" + PropertyNameGetter.GetPropertyName<SoftwareDeploymentDTState, DeploymentEnforcementState>(s => s.EnforcementState) + "]";
                // A missing or non-numeric value makes int.Parse throw, and the state falls back
                // to Error. The cast does not check that the parsed number is a defined enum
                // member.
                viewModel.DeploymentTypeState.EnforcementState = (DeploymentEnforcementState)int.Parse(form.Form.Get(NameOfDefDTName));
            }
            catch
            {
                viewModel.DeploymentTypeState.EnforcementState = DeploymentEnforcementState.Error;
            }

            try
            {
                string NameOfDefDTName = nameOfDeploymentDTState + "[" + PropertyNameGetter.GetPropertyName<SoftwareDeploymentDTState, int?>(s => s.EnforcementStateCode) + "]";
                // int.Parse throws on null or on text such as "12a", and either case leaves the
                // code null rather than zero.
                viewModel.DeploymentTypeState.EnforcementStateCode = int.Parse(form.Form.Get(NameOfDefDTName));
            }
            catch
            {
                viewModel.DeploymentTypeState.EnforcementStateCode = null;
            }

            try
            {
                string NameOfDefDTName = nameOfDeploymentDTState + "[" + PropertyNameGetter.GetPropertyName<SoftwareDeploymentDTState, string>(s => s.EnforcementStateDescription) + "]";
                viewModel.DeploymentTypeState.EnforcementStateDescription = form.Form.Get(NameOfDefDTName);
            }
            catch
            {
                viewModel.DeploymentTypeState.EnforcementStateDescription = null;
            }

            try
            {
                string NameOfDefDTName = nameOfDeploymentDTState + "[" + PropertyNameGetter.GetPropertyName<SoftwareDeploymentDTState, int?>(s => s.ExitCode) + "]";
                // Same parse-or-null rule as EnforcementStateCode: a posted "-1" gives -1, while
                // an empty field gives null.
                viewModel.DeploymentTypeState.ExitCode = int.Parse(form.Form.Get(NameOfDefDTName));
            }
            catch
            {
                viewModel.DeploymentTypeState.ExitCode = null;
            }

            try
            {
                string NameOfDefDTName = nameOfDeploymentDTState + "[" + PropertyNameGetter.GetPropertyName<SoftwareDeploymentDTState, string>(s => s.ExitCodeDescription) + "]";
                viewModel.DeploymentTypeState.ExitCodeDescription = form.Form.Get(NameOfDefDTName);
            }
            catch
            {
                viewModel.DeploymentTypeState.ExitCodeDescription = null;
            }

            try
            {
                string NameOfDefDTName = nameOfDeploymentDTState + "[" + PropertyNameGetter.GetPropertyName<SoftwareDeploymentDTState, string>(s => s.ExitCodeDTName) + "]";
                viewModel.DeploymentTypeState.ExitCodeDTName = form.Form.Get(NameOfDefDTName);
            }
            catch
            {
                viewModel.DeploymentTypeState.ExitCodeDTName = null;
            }

            try
            {
                string NameExitCodeDTType = nameOfDeploymentDTState + "[" + PropertyNameGetter.GetPropertyName<SoftwareDeploymentDTState, ExitCodeType>(s => s.ExitCodeDTType) + "]";
                // Missing or non-numeric input falls back to Unknown; as with EnforcementState,
                // any integer is cast without a range check.
                viewModel.DeploymentTypeState.ExitCodeDTType = (ExitCodeType)int.Parse(form.Form.Get(NameExitCodeDTType));
            }
            catch
            {
                viewModel.DeploymentTypeState.ExitCodeDTType = ExitCodeType.Unknown;
            }

            try
            {
                string NameFinalStatus = nameOfDeploymentDTState + "[" + PropertyNameGetter.GetPropertyName<SoftwareDeploymentDTState, bool?>(s => s.IsLastStatusFromLatestRevision) + "]";
                // bool.Parse accepts only "True" or "False" in any letter case, with optional
                // surrounding spaces; any other text, such as "on", leaves the flag null.
                viewModel.DeploymentTypeState.IsLastStatusFromLatestRevision = bool.Parse(form.Form.Get(NameFinalStatus));
            }
            catch
            {
                viewModel.DeploymentTypeState.IsLastStatusFromLatestRevision = null;
            }

            try
            {
                string NameDateCreated = nameOfDeploymentDTState + "[" + PropertyNameGetter.GetPropertyName<SoftwareDeploymentDTState, DateTime?>(s => s.LastStatusTime) + "]";
                string date = form.Form.Get(NameDateCreated);
                // DateTime.Parse uses the current thread culture, so the same posted text can
                // parse differently, or fail and give null, depending on that culture.
                viewModel.DeploymentTypeState.LastStatusTime = DateTime.Parse(date);
            }
            catch
            {
                viewModel.DeploymentTypeState.LastStatusTime = null;
            }

            return viewModel;
        }
    }
}
