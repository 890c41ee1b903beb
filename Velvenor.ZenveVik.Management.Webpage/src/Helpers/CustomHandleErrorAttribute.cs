using System.Web.Mvc;

using log4net;

namespace Velvenor.ZenveVik.Management.Webpage.Helpers
{
   /// <summary>
   /// Writes every unhandled action error to the log before MVC's error handling shows the error
   /// view.
   /// </summary>
   public class CustomHandleErrorAttribute : HandleErrorAttribute
   {
      #region Private Static Member Fields.

      private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

      #endregion

      public override void OnException(ExceptionContext filterContext)
      {
         Log.Error(string.Format("Unhandled exception in {0}/{1}",
                                 filterContext.RouteData.Values["controller"],
                                 filterContext.RouteData.Values["action"]),
                   filterContext.Exception);

         base.OnException(filterContext);
      }
   }
}
