/*
 * Binds posted form fields into view models through MVC's global binder registry, the same way a
 * request is bound, and then checks what the console builds from the result. Each test builds a
 * ModelBindingContext from the target type's metadata and a value provider over a
 * NameValueCollection, asks the registry for that type's binder, and binds with an empty
 * ControllerContext. The first test feeds the bound DeviceGroup to the Summary action and reads
 * the returned tree. The second converts a bound SoftwareCollectionType to its service object.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Web.Mvc;
using Kendo.Mvc.UI;
using Velvenor.ZenveVik.Management.Webpage.Areas.UserDevice.Controllers;
using Velvenor.ZenveVik.Management.Webpage.Models;
using Velvenor.ZenveVik.Management.Webpage.Models.Binders;
using Xunit;

namespace Velvenor.ZenveVik.Tests.Webpage
{
    /// <summary>
    /// What the layout's dialogs put into a form, posted to the form's Summary as the page posts it.
    /// </summary>
    public class FormBindingTests
    {
        [Fact]
        public void DeviceGroupConditionsAddedInTheDialogsReachTheSummary()
        {
            // As Global.asax registers it.
            ModelBinders.Binders[typeof(AbstractCondition)] = new ConditionModelBinder();
            // Indexed keys make Conditions a list in index order; each element's Type field picks
            // the kind of condition, and a DeviceVariable entry also carries VariableName.
            var form = new NameValueCollection
            {
                { "Name", "Kiosks" },
                { "Conditions[0].Type", "DeviceVariable" }, { "Conditions[0].VariableName", "Room" }, { "Conditions[0].Pattern", "^A" },
                { "Conditions[1].Type", "DeviceName" }, { "Conditions[1].Pattern", "^KIOSK" }
            };
            var context = new ModelBindingContext
            {
                ModelMetadata = ModelMetadataProviders.Current.GetMetadataForType(null, typeof(DeviceGroup)),
                ValueProvider = new NameValueCollectionValueProvider(form, CultureInfo.InvariantCulture)
            };

            var deviceGroup = (DeviceGroup)ModelBinders.Binders.GetBinder(typeof(DeviceGroup)).BindModel(new ControllerContext(), context);
            var summary = (List<TreeViewItemModel>)((PartialViewResult)new DeviceGroupController().Summary(deviceGroup)).Model;

            // Node 1 of the summary tree lists the conditions in posted order: the variable
            // condition is shown by its variable name, the device-name condition as DEVICE_NAME.
            Assert.Equal(new[] { "Room matches ^A", "DEVICE_NAME matches ^KIOSK" }, summary[1].Items.Select(i => i.Text));
        }

        [Fact]
        public void SoftwareCollectionTypePostedWithoutKeyOptionsCarriesNoCorrelationKey()
        {
            // No key-option fields are posted, only the label and the two patterns.
            var form = new NameValueCollection { { "SoftwareLabel", "Office" }, { "RegexInstallCollection", "^INST_(.*)" }, { "RegexUninstallCollection", "^UNINST_(.*)" } };
            var context = new ModelBindingContext
            {
                ModelMetadata = ModelMetadataProviders.Current.GetMetadataForType(null, typeof(SoftwareCollectionType)),
                ValueProvider = new NameValueCollectionValueProvider(form, CultureInfo.InvariantCulture)
            };

            var type = (SoftwareCollectionType)ModelBinders.Binders.GetBinder(typeof(SoftwareCollectionType)).BindModel(new ControllerContext(), context);

            // xUnit's Assert.Empty fails on null, so this also requires CorrelationKeys to be an
            // empty collection rather than null.
            Assert.Empty(type.ConvertToServiceObject().CorrelationKeys);
        }
    }
}
