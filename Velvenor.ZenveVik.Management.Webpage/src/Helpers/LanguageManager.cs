/*
 * Stores the chosen culture in session state and can also persist its name in a cookie for 30
 * days.
 */
using System;
using System.Globalization;
using System.Web;

namespace Velvenor.ZenveVik.Management.Webpage.Helpers
{
   public class LanguageManager
   {
      #region Static Methods

      public static CultureInfo SetLanguage(HttpContext context,
                                            string langName,
                                            bool setCookie)
      {
         // An unknown culture name throws here, before anything is written to the session or
         // cookie.
         CultureInfo culture = new CultureInfo(langName);
         context.Session["Culture"] = culture;

         // The cookie is named "langName" and holds the raw culture name, which expires 30 days
         // after the current local time.
         if (setCookie)
         {
            HttpCookie cookie = new HttpCookie("langName", langName);
            cookie.Expires = DateTime.Now.AddDays(30);
            context.Response.SetCookie(cookie);
         }

         return culture;
      }

      #endregion
   }
}
