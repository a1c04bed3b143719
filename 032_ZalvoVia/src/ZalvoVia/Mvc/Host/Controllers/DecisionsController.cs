/*
 * Base controller that gives derived controllers request-scoped services and produces theme
 * stylesheets. GenerateLessFromTheme drops a theme from the shared server cache, reloads it, and
 * renders the LessGenerator view to a string through GenerateCSSFile. GenrateLoginMobileCss
 * resolves a theme name from a cookie, the portal settings or "Default", then creates the mobile
 * login CSS file once under a static lock. GenerateThemeData returns a versioned stylesheet URL
 * chosen by device and portal type. ThemeHelper and the locks are static, so they are shared by
 * all requests.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using RalroRel.Utilities;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using ZalvoVia.Mvc.Host.Attributes;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Models.Theme;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.Theme;
using TorveNor.Utilities.Data;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.AspNetCore.Mvc.ViewEngines;

namespace ZalvoVia.Mvc.Host.Controllers
{
    /// <summary>
    /// Base controller for the portal. The client event session id and the Force-Studio header that
    /// the older host added in BeginExecute are added to every request by AuthenticateRequestMiddleware,
    /// the server headers of AttachServerHeader by UpdateHeadersMiddleware.
    /// </summary>
    [LoggingFilter]
    public class DecisionsController : Controller
    {
        /// <summary>
        /// Goes through the DeviceUtilities property, so it is resolved from request services on
        /// every read.
        /// </summary>
        public bool IsMobileRequest => DeviceUtilities.IsMobileOrMobileTablet();

        /// <summary>The request's context holder; derived controllers call ContextHolder.GetCurrentUserContext().</summary>
        protected RalroRel.Helpers.ContextHolder ContextHolder => HttpContext.RequestServices.GetRequiredService<RalroRel.Helpers.ContextHolder>();

        /// <summary>
        /// Resolved from HttpContext.RequestServices on each access, so it works only while a
        /// request is being handled.
        /// </summary>
        protected DeviceUtilities DeviceUtilities => HttpContext.RequestServices.GetRequiredService<DeviceUtilities>();

        /// <summary>
        /// Runs GenerateThemeData for every theme name under a local machine user context rather
        /// than the caller's, and discards each returned URL.
        /// </summary>
        [AllowAnonymous]
        public void GenerateCssFromTheme()
        {
            string[] themeNames = ServiceHolder.ThemeService.GetThemeNames(new TorveNor.ServiceLayer.Utilities.LocalMachineUserContext());
            foreach (string themeName in themeNames)
            {

                // A theme that fails to load or process is skipped, so the remaining themes are
                // still handled.
                try
                {
                    var themeData = ServiceHolder.ThemeService.GetThemeDataByName(new TorveNor.ServiceLayer.Utilities.LocalMachineUserContext(), themeName);
                    GenerateThemeData(themeName, themeName, themeData);
                }
                catch (Exception)
                {
                    //can't find definition for theme
                }
            }
        }

        /// <summary>
        /// A single instance shared by every controller and request.
        /// </summary>
        public static ZalvoVia.MVC.Host.Controllers.ThemeHelper ThemeHelper = new ZalvoVia.MVC.Host.Controllers.ThemeHelper();

        private static object lockTheme = new object();
        public string GenerateLessFromTheme(string themeName)
        {
            var cache = Helpers.ServerCache.GetInstanceCache();
            SyncDictionary<string, ThemeData> cachedThemes = null;
            // The "DecisionsThemes" cache entry holds a SyncDictionary keyed by theme name. A
            // missing or null entry means there is nothing to evict.
            if (cache.ContainsKey("DecisionsThemes") && Helpers.ServerCache.GetInstanceCache()["DecisionsThemes"] != null)
            {
                cachedThemes = (SyncDictionary<string, ThemeData>)cache["DecisionsThemes"];
            }
            if (cachedThemes != null && cachedThemes.ContainsKey(themeName))
            {
                cachedThemes.Remove(themeName); //the cached defined theme is no longer current after we save new data, so remove it...
            }
            // themeName is passed by ref, so this call can replace the name before it reaches the
            // view model.
            ThemeData themeData = Helpers.ServerCache.GetUserThemeData(ref themeName, true, ThemeHelper, true);
            var m = new ThemeViewModel(themeData, ThemeHelper);
            var r = View("~/Views/Theme/LessGenerator.cshtml", m);
            return GenerateCSSFile(r, this.ControllerContext);
        }

        public string GenerateThemeData(string themeName = null, string forcedThemeName = null, ThemeData themeData = null)
        {
            var userContext = ContextHolder.GetCurrentUserContext();
            var pathToUserPortalLess = System.IO.Path.Combine(BaseDirectoryConstant.ContentRootDirectory, "Styles");
            var studioLessPath = System.IO.Path.Combine(pathToUserPortalLess, "Studio.css");
            var userPortalLessPath = System.IO.Path.Combine(pathToUserPortalLess, "UserPortal.css");
            // Appended as the r query value to the studio and user portal URLs. The mobile format
            // string has no placeholder, so string.Format returns "~/styles/mobile.css" unchanged.
            string r = "5.20.1.61570";
            // The mobile check comes first, so a mobile studio user still gets mobile.css.
            if (DeviceUtilities.IsMobileOrMobileTablet())
                return Url.Content(string.Format("~/styles/mobile.css", r));
            else if (userContext != null && userContext.StudioPortal)
            {
                // Produces "~/styles/studio.css?r=5.20.1.61570" before Url.Content resolves the
                // "~" against the app base.
                return Url.Content(string.Format("~/styles/studio.css?r={0}", r));
            }
            else
                return Url.Content(string.Format("~/styles/UserPortal.css?r={0}", r));
            
        }

        private long GetFileLength(string studioBasicLessPath)
        {
            FileInfo info = new FileInfo(studioBasicLessPath);

            // A missing file returns 0, the same as an empty file.
            if (info.Exists)
            {
                return info.Length;
            }
            return 0;
        }

        /// <summary>
        /// Renders a ViewResult to a string instead of writing it to the response.
        /// </summary>
        public static string GenerateCSSFile(ViewResult viewResult, ControllerContext context)
        {
            using (var sw = new StringWriter())
            {
                // An empty view name falls back to the current route's action name.
                if (string.IsNullOrEmpty(viewResult.ViewName))
                {
                    viewResult.ViewName = (string)context.RouteData.Values["action"];
                }

                IViewEngine engine = viewResult.ViewEngine ?? context.HttpContext.RequestServices.GetRequiredService<ICompositeViewEngine>();
                // GetView with a null executing path resolves app-relative paths such as
                // "~/Views/Theme/LessGenerator.cshtml". FindView is the fallback for plain view
                // names.
                ViewEngineResult viewEngineResult = engine.GetView(null, viewResult.ViewName, false);
                if (!viewEngineResult.Success)
                    viewEngineResult = engine.FindView(context, viewResult.ViewName, false);
                // The error lists the locations searched by the last lookup attempt.
                if (viewEngineResult.View == null)
                    throw new InvalidOperationException(string.Format("Unable to find view. Searched in: {0}", String.Join(",", viewEngineResult.SearchedLocations)));
                IView view = viewEngineResult.View;
                ViewContext viewContext = new ViewContext(context, view, viewResult.ViewData, viewResult.TempData, sw, new HtmlHelperOptions());

                // Rendering runs on a thread with a 5 MB stack (5 * 1024 * 1024 bytes).
                var thread = new Thread((() =>
                {
                    // The async render is blocked on inside the dedicated thread, so it completes
                    // there.
                    view.RenderAsync(viewContext).GetAwaiter().GetResult();
                }), 5 * 1024 * 1024);
                thread.Start();
                // Join makes sure the writer holds the full output before it is read.
                thread.Join();
                return sw.ToString();
            }
        }


        public string GenrateLoginMobileCss()
        {
            string themeName = null;
            // When the "themename" cookie is present, its value is used as is and portal settings
            // are not consulted.
            if (Request.Cookies["themename"] != null)
                themeName = Request.Cookies["themename"];
            else
            {
                try
                {
                    // If reading portal settings throws, "Default" is used. Null settings or an
                    // empty Theme leave themeName null, which the check below also turns into
                    // "Default".
                    PortalSettings portalSettings = Helpers.ServerCache.GetPortalSettings();
                    if (portalSettings != null && !string.IsNullOrEmpty(portalSettings.Theme))
                        themeName = portalSettings.Theme;
                    
                }
                catch
                {
                    themeName = "Default";
                }
            }
            if (string.IsNullOrEmpty(themeName))
            {
                themeName = "Default";
            }

            var pathToStyleFolder = System.IO.Path.Combine(BaseDirectoryConstant.ContentRootDirectory, "styles");
            // For example, theme "Blue" gives "Blue.login.mobile.css" in the styles folder.
            var lessFilename = string.Format("{0}.login.mobile", themeName);
            var cssFilename = string.Format("{0}.css", lessFilename);
            var cssPath = System.IO.Path.Combine(pathToStyleFolder, cssFilename);
            // The theme name can come from a cookie, so a value like "../x" would resolve outside
            // the styles folder and is rejected here.
            if (!IsInsideFolder(pathToStyleFolder, cssPath))
            {
                throw new ArgumentException("Invalid theme name.");
            }
            // The static lock serializes generation across requests. Because the existence check
            // sits inside the lock, concurrent requests for a missing file produce it only once.
            lock (lockThemeGeneration)
            {
                if (!System.IO.File.Exists(cssPath))
                {
                    Helpers.ServiceHolder.ThemeService.GenerateThemeCssForMobile(cssPath, themeName);
                }
            }
            return Url.Content(string.Format("~/styles/{0}", cssFilename));
        }

        private static object lockThemeGeneration = new object();

        private static bool IsInsideFolder(string folder, string path)
        {
            // The trailing separator stops a sibling such as "styles2" from passing the prefix
            // test for "styles". The comparison ignores case.
            string fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
        }
    }
}
