/*
 * Serves help pages built from the API descriptions of the global Web API configuration: Index
 * lists them all, and Api shows one together with the media-type samples stored on that
 * configuration.
 */
using System;
using System.Linq;
using System.Web.Http;
using System.Web.Mvc;

namespace AlsaTia.Areas.HelpPage.Controllers
{
    /// <summary>
    /// Shows the APIs that the application's Web API configuration describes.
    /// </summary>
    public class HelpController : Controller
    {
        public ActionResult Index()
        {
            return View(GlobalConfiguration.Configuration.Services.GetApiExplorer().ApiDescriptions);
        }

        public ActionResult Api(string apiId)
        {
            // The id match ignores case, and when nothing matches the page is a 404.
            var api = GlobalConfiguration.Configuration.Services.GetApiExplorer().ApiDescriptions
                .FirstOrDefault(d => String.Equals(d.GetFriendlyId(), apiId, StringComparison.OrdinalIgnoreCase));
            if (api == null)
                return HttpNotFound();
            ViewBag.Samples = GlobalConfiguration.Configuration.GetSamples();
            return View(api);
        }
    }
}
