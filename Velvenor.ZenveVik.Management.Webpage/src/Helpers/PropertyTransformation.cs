/*
 * Pairs a common property name with an optional value converter, used by FilterHelper to rename
 * grid filter members.
 */
using System;
using System.Web;

namespace Velvenor.ZenveVik.Management.Webpage.Helpers
{
   internal class PropertyTransformation
   {
      private Func<object, object> valueTransformation;

      public PropertyTransformation(string commonPropertyName,
                                    Func<object, object> valueTransformation)
      {
         this.CommonPropertyName = commonPropertyName;
         this.valueTransformation = valueTransformation;
      }

      #region Properties

      public string CommonPropertyName
      {
         get;
         private set;
      }

      #endregion

      #region Operations

      /// <summary>
      /// With no converter, the value is returned unchanged. Otherwise the converter's result is
      /// returned, including null.
      /// </summary>
      public object GetCommonValue(object value)
      {
         if (this.valueTransformation != null)
         {
            value = this.valueTransformation(value);
         }

         return value;
      }

      #endregion
   }
}
