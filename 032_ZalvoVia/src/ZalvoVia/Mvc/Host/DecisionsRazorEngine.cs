/*
 * Razor view engine limited to .cshtml views, with its view location cache wrapped in a ViewsCache
 * and view existence checked on disk.
 */
using System.IO;
using System.Web.Mvc;
using ZalvoVia.Mvc.Host.Helpers;

namespace ZalvoVia.Mvc.Host
{
    public class DecisionsRazorEngine : RazorViewEngine
    {
        public DecisionsRazorEngine()
            : base() {
            ViewLocationCache = new ViewsCache(ViewLocationCache);
            FileExtensions = new[] { "cshtml" };
        }

        protected override bool FileExists(ControllerContext controllerContext, string virtualPath)
        {
            // Maps the virtual path to a physical file and tests it with File.Exists, instead of
            // asking the virtual path provider.
            var physicalPath = controllerContext.HttpContext.Server.MapPath(virtualPath);
            var fileExit = File.Exists(physicalPath);
            return fileExit;
        }
    }
}
