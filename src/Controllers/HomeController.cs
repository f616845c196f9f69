/*
 * Serves the MVC home page view, with ViewBag.Title set first.
 */
using System.Web.Mvc;

namespace AlsaTia.Controllers
{
    public class HomeController : Controller
    {
        public ActionResult Index()
        {
            ViewBag.Title = "Home Page";

            return View();
        }
    }
}
