/*
 * Base for controllers that declare which permission names each action needs, as
 * action-to-permission pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;


namespace Velvenor.ZenveVik.Management.Webpage.Helpers
{
   public abstract class ZenveVikController : BaseController
   {
      #region Protected Abstract Methods

      /// <summary>
      /// The key is an action name and the value is a permission name. One action may appear in
      /// several pairs.
      /// </summary>
      protected abstract IEnumerable<KeyValuePair<string, string>> GetControllerPermissions();
      
      #endregion

      #region Public Methods

      public IEnumerable<string> ListPermissionNames(string action)
      {
         // The comparison ignores case and is lazy, so the pairs are read when the result is
         // enumerated. A null action matches nothing.
         var names = from x in GetControllerPermissions()
                     where x.Key.Equals(action, StringComparison.InvariantCultureIgnoreCase)
                     select x.Value;

         return names;
      }

      /// <summary>
      /// False for a controller that ties no action to a permission.
      /// </summary>
      public bool MapsAnyPermission()
      {
         return GetControllerPermissions().Any();
      }

      #endregion
   }
}
