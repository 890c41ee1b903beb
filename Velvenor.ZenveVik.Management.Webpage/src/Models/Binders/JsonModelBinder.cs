/*
 * Model binder that deserializes a JSON request body with JavaScriptSerializer, and uses the
 * default binder for every other content type.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.IO;
using System.Web.Script.Serialization;


namespace Velvenor.ZenveVik.Management.Webpage.Models.Binders
{
   // Allows complex JSON arrays to be bound.
   public class JsonModelBinder : DefaultModelBinder
   {
      public override object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
      {
         if (!IsJSONRequest(controllerContext))
         {
            return base.BindModel(controllerContext, bindingContext);
         }
         
         HttpRequestBase request = controllerContext.HttpContext.Request;

         // Get the raw JSON.
         StreamReader reader = new StreamReader(request.InputStream);
         // Rewinds the body, because earlier request processing may already have read the stream
         // to its end.
         request.InputStream.Seek(0, SeekOrigin.Begin);
         string value = reader.ReadToEnd();

         // Deserialize the raw JSON into the model of interest.
         JavaScriptSerializer serializer = new JavaScriptSerializer();
         // The whole body becomes the model, whatever the parameter's name.
         return serializer.Deserialize(value, bindingContext.ModelMetadata.ModelType);
      }

      private static bool IsJSONRequest(ControllerContext controllerContext)
      {
         // A substring check, so "application/json; charset=utf-8" also counts as JSON.
         return controllerContext.HttpContext.Request.ContentType.Contains("application/json");
      }
   }
}
