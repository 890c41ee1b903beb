using System;
using System.Web.Mvc;

namespace Velvenor.ZenveVik.Management.Webpage.Models.Binders
{
   /// <summary>
   /// Binds a posted device group condition as the subclass its Type field names, because the
   /// abstract condition itself cannot be created.
   /// </summary>
   public class ConditionModelBinder : DefaultModelBinder
   {
      protected override object CreateModel(ControllerContext controllerContext, ModelBindingContext bindingContext, Type modelType)
      {
         var type = bindingContext.ValueProvider.GetValue(bindingContext.ModelName + ".Type");
         AbstractCondition condition;
         switch (type == null ? (ConditionType?)null : (ConditionType)type.ConvertTo(typeof(ConditionType)))
         {
            case ConditionType.DeviceVariable:
               condition = new DeviceVariableCondition();
               break;
            case ConditionType.DeviceName:
               condition = new DeviceNameCondition();
               break;
            case ConditionType.DeviceTypeName:
               condition = new DeviceTypeNameCondition();
               break;
            default:
               throw new Exception("Failed to bind Condition");
         }
         // The subclass's own fields (VariableName) are bound with its metadata.
         bindingContext.ModelMetadata = ModelMetadataProviders.Current.GetMetadataForType(null, condition.GetType());
         return condition;
      }
   }
}
