using System.IO;
using System.Web.Mvc;

namespace Velvenor.ZenveVik.Management.Webpage.Helpers
{
   /// <summary>
   /// Renders a partial view to a string, so it can travel inside a JSON result.
   /// </summary>
   public static class MvcHelpers
   {
      #region Static Methods

      /// <summary>
      /// The view name is looked up as a partial of the given controller ("PVName").
      /// </summary>
      public static string RenderPartialView(Controller controller, string viewName, object model)
      {
         return RenderPartialViewSpecificController(controller, viewName, model);
      }

      /// <summary>
      /// Takes a full path ("~/Views/Shared/_Name.cshtml") as well as a view name, so a view of
      /// another controller can be rendered; the controller's ViewData gets the model.
      /// </summary>
      public static string RenderPartialViewSpecificController(Controller controller, string viewPath, object model)
      {
         controller.ViewData.Model = model;

         using (var writer = new StringWriter())
         {
            var viewResult = ViewEngines.Engines.FindPartialView(controller.ControllerContext, viewPath);
            var viewContext = new ViewContext(controller.ControllerContext, viewResult.View, controller.ViewData, controller.TempData, writer);
            viewResult.View.Render(viewContext, writer);
            viewResult.ViewEngine.ReleaseView(controller.ControllerContext, viewResult.View);

            return writer.ToString();
         }
      }

      #endregion
   }
}
