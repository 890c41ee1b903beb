using System;
using System.Web;
using System.Web.Mvc;

namespace Velvenor.ZenveVik.Management.Webpage.Controllers
{
    /// <summary>
    /// Plain Controller rather than ZenveVikController, so none of the permission mapping used by the
    /// other controllers applies here.
    /// </summary>
    public class JsTestController : Controller
    {
        //
        // GET: /JsTest/Index
        public ActionResult Index()
        {
            return View();
        }

        //
        // GET: /JsTest/Calc
        public ActionResult Calc()
        {
            return View();
        }
    }
}
