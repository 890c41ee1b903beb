using System;
using System.Linq;
using System.Linq.Expressions;
using System.Web.Mvc;

namespace Velvenor.ZenveVik.Management.Webpage.Helpers
{
   public static class ValueProviderExtension
   {
      #region Extension Methods

      /// <summary>
      /// Reads the posted field prefix + property name and converts it to the property's type.
      /// A field missing from the request throws a NullReferenceException; callers catch it where
      /// a field is optional. An empty string becomes null where the property's metadata says
      /// so, as with MVC's own binding.
      /// </summary>
      public static TProperty GetValue<TModel, TProperty>(this IValueProvider valueProvider,
                                                          Expression<Func<TModel, TProperty>> property,
                                                          ModelMetadata metadata,
                                                          bool requestValidation,
                                                          string prefix)
      {
         var propertyName = PropertyNameGetter.GetPropertyName(property);
         var key = prefix + propertyName;

         var unvalidatedValueProvider = valueProvider as IUnvalidatedValueProvider;
         var result = unvalidatedValueProvider != null
            ? unvalidatedValueProvider.GetValue(key, !requestValidation)
            : valueProvider.GetValue(key);

         var propertyMetadata = metadata.Properties.FirstOrDefault(p => p.PropertyName == propertyName);
         if (typeof(TProperty) == typeof(string) && result.AttemptedValue == string.Empty
             && (propertyMetadata == null || propertyMetadata.ConvertEmptyStringToNull))
         {
            return default(TProperty);
         }

         return (TProperty)result.ConvertTo(typeof(TProperty));
      }

      #endregion
   }
}
