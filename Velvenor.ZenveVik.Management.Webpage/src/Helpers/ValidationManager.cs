/*
 * Gathers validation error messages either from an object's own Validate method or from every
 * entry of an MVC model state.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace Velvenor.ZenveVik.Management.Webpage.Helpers
{
   public class ValidationManager
   {
      #region Static Methods

      public static IEnumerable<string> GetValidationMessages(IValidatableObject serviceModel)
      {
         try
         {
            // Validate is called with a null context. If that call throws, the method returns null
            // instead of a sequence. The Select is lazy, so messages are produced when the caller
            // enumerates them.
            return serviceModel.Validate(null).Select(v => v.ErrorMessage);
         }
         catch { }

         return null;
      }

      public static IEnumerable<string> GetValidationMessages(System.Web.Mvc.ModelStateDictionary modelState)
      {
         // Flattens the errors of all keys into one sequence of messages.
         return modelState.Values.SelectMany(x => x.Errors).Select(x => x.ErrorMessage);
      }

      #endregion
   }
}
