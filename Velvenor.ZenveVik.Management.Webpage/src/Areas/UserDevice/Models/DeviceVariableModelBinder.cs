/*
 * Binds a posted device variable to StringDeviceVariable, BoolDeviceVariable or
 * EnumDeviceVariable, chosen by the posted DataType. BindModel first reads the fields shared
 * through AbstractDeviceVariable, then reads the extra fields for the chosen type with metadata
 * for that concrete type and builds the object. For enums it also reads the nested EnumDataType
 * and walks the indexed EnumValues list in the form, picking the default value by matching Guids.
 * Every read goes through the ValueProvider GetValue extension, using a key prefix and a request
 * validation flag that are computed once at the start.
 */
using log4net;
using Velvenor.ZenveVik.Management.Webpage.Helpers;
using Velvenor.ZenveVik.Management.Webpage.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web.Mvc;

namespace Velvenor.ZenveVik.Management.Webpage.Areas.UserDevice.Models
{
    public class DeviceVariableModelBinder : IModelBinder
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);



        public object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            // Validation applies only when both the controller and the model metadata ask for it.
            // The flag is passed to every GetValue call below.
            var requestValidation = controllerContext.Controller.ValidateRequest && bindingContext.ModelMetadata.RequestValidationEnabled;
            var prefix = string.Empty;
            
            // When FallbackToEmptyPrefix is set, keys are read unprefixed; otherwise the model
            // name is prepended, so a model named Variable reads Variable.ID, Variable.DataType
            // and so on.
            if (!bindingContext.FallbackToEmptyPrefix)
            {
                prefix = bindingContext.ModelName + ".";
            }

            //Find the DataType from all Derivs
            var DataType = bindingContext.ValueProvider.GetValue<AbstractDeviceVariable, DeviceVariableDataType>(v => v.DataType, bindingContext.ModelMetadata, requestValidation, prefix);

            // ID is the only shared field read under a try. A failed read gives 0, and the
            // returned object carries that value as its ID.
            int ID;
            try
            {
                ID = bindingContext.ValueProvider.GetValue<AbstractDeviceVariable, int>(v => v.ID, bindingContext.ModelMetadata, requestValidation, prefix);// there is exception if sees null values, it wont work with expression
            }
            catch(Exception)
            {
                ID = 0;
            }
            // Unlike ID, these shared reads are unguarded, so an exception from any of them leaves
            // BindModel.
            var VariableName = bindingContext.ValueProvider.GetValue<AbstractDeviceVariable, string>(v => v.VariableName, bindingContext.ModelMetadata, requestValidation, prefix);
            var VariableDisplayName = bindingContext.ValueProvider.GetValue<AbstractDeviceVariable, string>(v => v.VariableDisplayName, bindingContext.ModelMetadata, requestValidation, prefix);
            var Description = bindingContext.ValueProvider.GetValue<AbstractDeviceVariable, string>(v => v.Description, bindingContext.ModelMetadata, requestValidation, prefix);
            var Required = bindingContext.ValueProvider.GetValue<AbstractDeviceVariable, bool>(v => v.Required, bindingContext.ModelMetadata, requestValidation, prefix);
            var Editable = bindingContext.ValueProvider.GetValue<AbstractDeviceVariable, bool>(v => v.Editable, bindingContext.ModelMetadata, requestValidation, prefix);
            var SortOrder = bindingContext.ValueProvider.GetValue<AbstractDeviceVariable, int?>(v => v.SortOrder, bindingContext.ModelMetadata, requestValidation, prefix);
            var ShowInGrid = bindingContext.ValueProvider.GetValue<AbstractDeviceVariable, bool>(v => v.ShowInGrid, bindingContext.ModelMetadata, requestValidation, prefix);

            //Create an instance of the real type
            switch (DataType)
            {
                case DeviceVariableDataType.String:
                    // Metadata for the concrete type is fetched because the string-only properties
                    // are not on AbstractDeviceVariable; the null first argument attaches no model
                    // instance.
                    var metaString = ModelMetadataProviders.Current.GetMetadataForType(null, typeof(StringDeviceVariable));
                    var DefaultValueString = bindingContext.ValueProvider.GetValue<StringDeviceVariable, string>(v => v.DefaultValue, metaString, requestValidation, prefix);
                    var ValidationPatternString = bindingContext.ValueProvider.GetValue<StringDeviceVariable, string>(v => v.ValidationPattern, metaString, requestValidation, prefix);

                    return new StringDeviceVariable()
                    {
                        ID = ID,
                        VariableName = VariableName,
                        VariableDisplayName = VariableDisplayName,
                        Description = Description,
                        Required = Required,
                        Editable = Editable,
                        ShowInGrid = ShowInGrid,
                        SortOrder = SortOrder,
                        DefaultValue = DefaultValueString,
                        ValidationPattern = ValidationPatternString
                    };

                // DefaultValue is read as a non-nullable bool with no guard around it.
                case DeviceVariableDataType.Bool:
                    var metaBool = ModelMetadataProviders.Current.GetMetadataForType(null, typeof(BoolDeviceVariable));
                    var DefaultValueBool = bindingContext.ValueProvider.GetValue<BoolDeviceVariable, bool>(v => v.DefaultValue, metaBool, requestValidation, prefix);
                    return new BoolDeviceVariable()
                    {
                        ID = ID,
                        VariableName = VariableName,
                        VariableDisplayName = VariableDisplayName,
                        Description = Description,
                        Required = Required,
                        Editable = Editable,
                        ShowInGrid = ShowInGrid,
                        SortOrder = SortOrder,
                        DefaultValue = DefaultValueBool
                    };

                case DeviceVariableDataType.Enum:
                    // Three metadata objects are needed because values are read from three types:
                    // the variable, its EnumDataType and each EnumValue.
                    var metaEnum = ModelMetadataProviders.Current.GetMetadataForType(null, typeof(EnumDeviceVariable));
                    var metaEnumDataType = ModelMetadataProviders.Current.GetMetadataForType(null, typeof(EnumDataType));
                    var metaEnumValue = ModelMetadataProviders.Current.GetMetadataForType(null, typeof(EnumValue));

                    //prepare the prefix to read EnumDataType values from the form
                    var NameOfEnumDataType = PropertyNameGetter.GetPropertyName<EnumDeviceVariable, EnumDataType>(s => s.EnumDataType);
                    // Nested keys add the property name and a dot; with prefix Variable. and the
                    // name EnumDataType, the ID is read from Variable.EnumDataType.ID.
                    var EnumPrefix = prefix + NameOfEnumDataType + ".";

                    int EnumDataTypeID;
                    try
                    {
                        EnumDataTypeID = bindingContext.ValueProvider.GetValue<EnumDataType, int>(v => v.ID, metaEnumDataType, requestValidation, EnumPrefix);
                    }
                    catch
                    {
                        EnumDataTypeID = 0;
                    }

                    //prepare the prefix to read EnumValue values from the form
                    var NameOfEnumValue = PropertyNameGetter.GetPropertyName<EnumDeviceVariable, EnumValue>(s => s.DefaultValue);
                    // The default value has its own sub-prefix, for example
                    // Variable.DefaultValue., and only its Guid is read from it.
                    var EnumValuePrefix = prefix + NameOfEnumValue + ".";


                    //here we should read the guid of the default value
                    Guid? EnumDefaultValueGuid;
                    // Only NullReferenceException is caught, so a Guid read that fails in another
                    // way propagates. A null Guid means no EnumValue can match the default below.
                    try
                    {
                        EnumDefaultValueGuid = bindingContext.ValueProvider.GetValue<EnumValue, Guid>(v => v.Guid, metaEnumValue, requestValidation, EnumValuePrefix);
                    }
                    catch (NullReferenceException)
                    {
                        EnumDefaultValueGuid = null;
                    }
                    //we should read the enumvalues from the ValueProvider

                    List<EnumValue> EnumValues = new List<EnumValue>();
                    EnumValue EnumDefaultValue = null;

                    // The Unvalidated form is used only to test whether a key exists, so the probe
                    // is not subject to request validation. Values are still read through GetValue
                    // with the validation flag.
                    var maxFormKey = controllerContext.HttpContext.Request.Unvalidated.Form;

                    
                    //Prepare Prefix for Reading Lists
                    var nameOfDataTypeEnumValues = PropertyNameGetter.GetPropertyName<EnumDataType, ICollection<EnumValue>>(s => s.EnumValues);
                    //format the prefix so the index can be added
                    string formattedEnumDataTypeValuesPrefix = EnumPrefix + nameOfDataTypeEnumValues + "[{0}].";


                    var NameOfEnumValueGuid = PropertyNameGetter.GetPropertyName<EnumValue, Guid>(s => s.Guid);
                    //after formatting the enum index is at 0 position
                    int i = 0;
                    // The first prefix is built with index 0, for example
                    // Variable.EnumDataType.EnumValues[0].
                    string newEnumPrefix = string.Format(formattedEnumDataTypeValuesPrefix, i.ToString());

                    // The loop stops at the first index whose Guid key is absent, so indices must
                    // run from 0 without gaps: with fields for [0], [1] and [3], only the first
                    // two entries are bound.
                    while (maxFormKey[newEnumPrefix + NameOfEnumValueGuid] != null)
                    {
                        int EnVarID;
                        try
                        {
                            EnVarID = bindingContext.ValueProvider.GetValue<EnumValue, int>(v => v.ID, metaEnumValue, requestValidation, newEnumPrefix);// there is exception if sees null values, it wont work with expression
                        }
                        catch
                        {
                            EnVarID = 0;
                        }

                        // Only the entry ID has a fallback; a failure in any of these reads
                        // propagates out of BindModel.
                        Guid EnVarGuid = bindingContext.ValueProvider.GetValue<EnumValue, Guid>(v => v.Guid, metaEnumValue, requestValidation, newEnumPrefix);
                        string EnVarValueName = bindingContext.ValueProvider.GetValue<EnumValue, string>(v => v.ValueName, metaEnumValue, requestValidation, newEnumPrefix);
                        string EnVarValueDispName = bindingContext.ValueProvider.GetValue<EnumValue, string>(v => v.ValueDisplayName, metaEnumValue, requestValidation, newEnumPrefix);
                        int EnVarValueSort = bindingContext.ValueProvider.GetValue<EnumValue, int>(v => v.SortOrder, metaEnumValue, requestValidation, newEnumPrefix);

                        EnumValue ev = new EnumValue()
                        {
                            ID = EnVarID,
                            ValueName = EnVarValueName,
                            ValueDisplayName = EnVarValueDispName,
                            SortOrder = EnVarValueSort
                        };

                        EnumValues.Add(ev);

                        // Guid is compared with Guid? by value. When EnumDefaultValueGuid is null
                        // nothing matches and DefaultValue stays null; if several entries share
                        // the default Guid, the last one wins.
                        if (EnVarGuid == EnumDefaultValueGuid)
                        {
                            EnumDefaultValue = ev;
                        }

                        //read next index
                        i++;
                        newEnumPrefix = string.Format(formattedEnumDataTypeValuesPrefix, i.ToString());
                    }


                    // The new EnumDataType takes the variable's name as its own Name. Its list
                    // holds the EnumValue objects bound above, and DefaultValue is one of those
                    // same objects or null.
                    return new EnumDeviceVariable()
                    {
                        ID = ID,
                        VariableName = VariableName,
                        VariableDisplayName = VariableDisplayName,
                        Description = Description,
                        Required = Required,
                        Editable = Editable,
                        ShowInGrid = ShowInGrid,
                        SortOrder = SortOrder,
                        DefaultValue = EnumDefaultValue,
                        EnumDataType = new EnumDataType()
                        {
                            ID = EnumDataTypeID,
                            Name = VariableName,
                            EnumValues = EnumValues
                        }
                    };

                default:
                    // Any DataType other than the three handled values ends binding with a plain
                    // Exception.
                    throw new Exception("Failed to bind DeviceVariable");
            }
        }
    }
}
