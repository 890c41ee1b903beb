/*
 * Decides whether a page action is shown enabled, disabled or without permission, checking the
 * current principal against a permission name for a fixed set of profile ids.
 */
using System.Collections.Generic;
using System.Security.Claims;

using Velvenor.ZenveVik.Management.Webpage.Models;

namespace Velvenor.ZenveVik.Management.Webpage.Helpers
{
   internal class PageActionStateBuilder
   {
      private IEnumerable<int> profileIdentifiers;

      public PageActionStateBuilder(IEnumerable<int> profileIDs)
      {
         this.profileIdentifiers = profileIDs;
      }

      /// <summary>
      /// A missing permission wins over isEnabled. With permission, Build(p, true) gives Enabled
      /// and Build(p, false) gives Disabled.
      /// </summary>
      public PageActionState Build(string permission, bool isEnabled)
      {
         PageActionState state;
         if (PermissionManager.CheckResourceAccess(ClaimsPrincipal.Current,
                                                   permission,
                                                   this.profileIdentifiers))
         {
            if (isEnabled)
            {
               state = PageActionState.Enabled;
            }
            else
            {
               state = PageActionState.Disabled;
            }
         }
         else
         {
            state = PageActionState.NoPermission;
         }

         return state;
      }
   }
}
