/*
 * Registers the UserDevice MVC area with one route, UserDevice/{controller}/{action}/{id}, where
 * action defaults to Index and id may be omitted.
 */
using System.Web.Mvc;

namespace Velvenor.ZenveVik.Management.Webpage.Areas.UserDevice
{
    public class UserDeviceAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "UserDevice";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            // The controller segment has no default, so a bare /UserDevice URL does not match this
            // route.
            context.MapRoute(
                "UserDevice_default",
                "UserDevice/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
