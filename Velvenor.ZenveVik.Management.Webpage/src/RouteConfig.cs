/*
 * Sets the routing table: .axd resource requests bypass routing, api/ URLs go to Web API
 * controllers, and all other URLs go to MVC controllers.
 */
using System.Web.Http;
using System.Web.Mvc;
using System.Web.Routing;

namespace Velvenor.ZenveVik.Management.Webpage
{
    public class RouteConfig
    {
        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

            // This route is registered before the MVC default, so api/Device/5 matches here first,
            // reaching the Device API controller with id 5.
            routes.MapHttpRoute("DefaultApi", "api/{controller}/{id}", new { id = RouteParameter.Optional });

            routes.MapRoute(
                name: "Default",
                url: "{controller}/{action}/{id}",
                defaults: new { controller = "Home", action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
