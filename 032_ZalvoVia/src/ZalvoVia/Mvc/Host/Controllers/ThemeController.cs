/*
 * Serves theme resources over HTTP: the desktop, mobile and portal-lock stylesheets, the portal or
 * user logo, and stored theme images. The CSS actions take a theme name from the request's
 * themename cookie, fall back to the portal settings and then to the Default theme, and fetch the
 * CSS through the theme service. Before returning that CSS text, they store the gradient start and
 * stop colors in session state. Logo actions try stored image bytes first and fall back to files
 * under the content root. Plain data holders for action groups, described actions, themes and
 * fragments sit alongside the controller.
 */
using ZalvoVia.Mvc.Host.Controllers;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Models;
using ZalvoVia.Mvc.Host.Models.Theme;
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.Theme;
using TorveNor.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using RalroRel.Models;

namespace ZalvoVia.MVC.Host.Controllers
{
    /// <summary>
    /// Groups action headers and actions under one header text; Order stays 0 unless a caller sets
    /// it.
    /// </summary>
    public class ActionsWrapper {
        public ActionHeader[] ActionsHeader { get; set; }
        public BaseActionType[] Actions { get; set; }
        public string Header { get; set; }
        public int Order { get; set; } = 0;
    }

    public class DescriptionAndAction
    {
        /// <summary>
        /// Each new instance starts with a fresh GUID string as its Id, so instances begin with
        /// distinct Ids; the public setter can still replace it.
        /// </summary>
        public DescriptionAndAction() {
            Id = Guid.NewGuid().ToString();
        }

        public string Id { get; set; }
        public string ThemeFilePath { get; set; }
        public string ActionEntityID { get; set; }
        public string EntityTypeName { get; set; }
        public bool ShowActions { get; set; }
    }

    public class ThemeController : DecisionsController
    {
        /// <summary>
        /// Static, so one helper instance is created with the type and shared by every request.
        /// </summary>
        public static ThemeHelper ThemeHelper = new ThemeHelper();

        public const string CssMimeType = "text/css";
        public const string PngMimeType = "image/png";
        public const string JpgMimeType = "image/jpg";

        public const string TOP_BAR_VIEW = "TOPBARVIEW";

        public const string DEFAULT_MOBILE_LOGO_PATH = @"Content\Images\Decisions-mobile-logo.jpg";
        public const string DEFAULT_LOGO_PATH = @"css\Images\logo.png";
        public const string DefaultThemeName = "Default";

        public ActionResult IndexPortalLock(string themeName = null)
        {
            // GetUserThemeData takes themeName by reference, so the name it resolves can replace
            // the argument; the data feeds the PortalLock-styles view, sent with a CSS content
            // type.
            ThemeData theme = ServerCache.GetUserThemeData(ref themeName, false);
            dynamic themeModel = new ThemeViewModel(theme);

            Response.ContentType = CssMimeType;

            // actually this view by default is only used with IndexPortalLock stylesheets but it was named more generically
            return View("PortalLock-styles", themeModel);
        }

        public ActionResult MobileCss()
        {
            string themeName = null;

            // A present cookie wins; otherwise portal settings supply the name, and any exception
            // while reading them selects Default. If settings are null or name no theme, themeName
            // stays null and the ?? below turns it into Default.
            if (Request.Cookies["themename"] != null)
            {
                themeName = Request.Cookies["themename"];
            }
            else
            {
                try
                {
                    PortalSettings settings = ServerCache.GetPortalSettings();

                    if (settings != null && !string.IsNullOrEmpty(settings.Theme))
                    {
                        themeName = settings.Theme;
                    }
                }
                catch
                {
                    themeName = DefaultThemeName; // Default theme
                }
            }

            IThemeService themeService = ServiceHolder.ThemeService;
            ThemeCss css = themeService.GetMobileTheme(themeName ?? DefaultThemeName);
            // Colors are written to session only when non-empty, so values already in the session
            // survive a theme that omits them; a null result gives an empty response.
            if (css != null)
            {
                if (!String.IsNullOrEmpty(css.StartColor))
                    HttpContext.Session.SetString("StartColor", css.StartColor);
                if (!String.IsNullOrEmpty(css.StopColor))
                    HttpContext.Session.SetString("StopColor", css.StopColor);
            }
            if (css != null) return Content(css.Css, CssMimeType);
            return new EmptyResult();
        }

        /// <summary>
        /// Uses the same theme-name resolution and session color handling as MobileCss, but reads
        /// the desktop CSS through GetThemeCss.
        /// </summary>
        public ActionResult Css()
        {
            string themeName = null;
            //if user clears cookies, they are
            //logged out and redirected to login
            //page without a theme name
            if (Request.Cookies["themename"] != null)
            {
                themeName = Request.Cookies["themename"];
            }
            else
            {
                try
                {
                    //If there is no session information,
                    //get theme from System Config
                    PortalSettings settings = ServerCache.GetPortalSettings();

                    if (settings != null && !string.IsNullOrEmpty(settings.Theme))
                    {
                        themeName = settings.Theme;
                    }
                }
                catch
                {
                    themeName = DefaultThemeName; // Default theme
                }
            }

            IThemeService themeService = ServiceHolder.ThemeService;
            ThemeCss css = themeService.GetThemeCss(themeName ?? DefaultThemeName);
            if (css != null)
            {
                if (!String.IsNullOrEmpty(css.StartColor))
                    HttpContext.Session.SetString("StartColor", css.StartColor);
                if (!String.IsNullOrEmpty(css.StopColor))
                    HttpContext.Session.SetString("StopColor", css.StopColor);
            }
            if (css == null) return new EmptyResult();
            return Content(css.Css, CssMimeType);
        }

        public ActionResult GetLogo()
        {
            try
            {
                // A logo in the user's portal setup is returned as PNG; any exception here, such
                // as one from an unauthenticated request, falls through to the file-based logo.
                RalroRel.Models.Home.MvcUserPortalSetupInfo userInfo = HttpContext.RequestServices.GetRequiredService<PortalSetUpInformationForUser>().GetUserPortalSetupInfo();
                if (userInfo != null)
                    return File(userInfo.Logo, PngMimeType);
            }
            catch 
            {
                // not authenticated, so ignore this
            }

            string logopath = ThemeUtils.GetThemeResourceUrl(BaseDirectoryConstant.ContentRootDirectory, "LogoImage");
            string logoFilePath = Path.Combine(BaseDirectoryConstant.ContentRootDirectory, new Uri(logopath).AbsolutePath.Substring(Request.PathBase.Value.Length).TrimStart('/'));
            if (System.IO.File.Exists(logoFilePath))
                return PhysicalFile(logoFilePath, PngMimeType);

            // Logo no longer resides in db. 
            return new EmptyResult();
        }

        public ActionResult GetLogoOrReturnPathForMobile()
        {
            var setup = ServerCache.GetPortalSettings();
            // The settings logo bytes win; with no settings or no logo, the bundled mobile image
            // is served as JPEG.
            if (setup != null && setup.Logo != null)
                return File(setup.Logo, PngMimeType);
            else
                return PhysicalFile(System.IO.Path.Combine(BaseDirectoryConstant.ContentRootDirectory, DEFAULT_MOBILE_LOGO_PATH), JpgMimeType);
        }

        public ActionResult GetLogoOrReturnDefaultPath()
        {
            // this getter uses impersonation so it will return user profile logo

            var setup = HttpContext.RequestServices.GetRequiredService<PortalSetUpInformationForUser>().GetUserPortalSetupInfo();
            // Falls back to the bundled PNG at DEFAULT_LOGO_PATH when no setup or logo is
            // returned.
            if (setup != null && setup.Logo != null)
                return File(setup.Logo, PngMimeType);
            else
                return PhysicalFile(System.IO.Path.Combine(BaseDirectoryConstant.ContentRootDirectory, DEFAULT_LOGO_PATH), PngMimeType);
        }

        public ActionResult Image(string documentId)
        {
            // A blank or whitespace id, a null result and zero-length data all give 404. Found
            // bytes are always labelled PNG, whatever they contain.
            if (!string.IsNullOrWhiteSpace(documentId))
            {
                IThemeService themeService = ServiceHolder.ThemeService;
                byte[] documentData = themeService.GetDocumentData(documentId);
                if (documentData != null && documentData.Length > 0)
                    return File(documentData, PngMimeType);
            }
            return NotFound();
        }
    }

    /// <summary>
    /// Data holder for a theme: its name, its path, whether it is the default, and its fragment
    /// list.
    /// </summary>
    class Theme
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public bool IsDefault { get; set; }
        public List<Fragment> Fragments { get; set; }
    }

    /// <summary>
    /// Data holder for one theme fragment; DependsOn is a plain string, so any lookup of the
    /// fragment it names is up to the code that reads it.
    /// </summary>
    class Fragment
    {
        public FragmentType Type { get; set; }
        public string Path { get; set; }
        public string Name { get; set; }
        public string DependsOn { get; set; }
        public bool UseInThemeDefinition { get; set; }
    }
}
