using System;
using System.Linq.Expressions;

namespace Velvenor.ZenveVik.Management.Webpage.Helpers
{
   public static class PropertyNameGetter
   {
      #region Static Methods

      /// <summary>
      /// The name of the property a lambda reads, e.g. "EnumDataType" for s => s.EnumDataType, so
      /// form field names follow renames.
      /// </summary>
      public static string GetPropertyName<TModel, TProperty>(Expression<Func<TModel, TProperty>> expression)
      {
         var body = expression.Body;
         // A value-type property read as object or nullable comes wrapped in a conversion.
         if (body is UnaryExpression)
         {
            body = ((UnaryExpression)body).Operand;
         }

         return ((MemberExpression)body).Member.Name;
      }

      #endregion
   }
}
