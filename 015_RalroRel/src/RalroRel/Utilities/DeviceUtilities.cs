using System;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.ViewEngines;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Primitives;
using RalroRel.Helpers;
using RalroRel.Models;

namespace RalroRel.Utilities
{
    public class DeviceUtilities
    {
        private readonly IHttpContextAccessor contextAccessor;
        private readonly PortalSettingsModel portalSettingsModel;
        private readonly ContextHolder contextHolder;

        public DeviceUtilities(IHttpContextAccessor contextAccessor, ContextHolder contextHolder, PortalSettingsModel portalSettingsModel)
        {
            this.contextAccessor = contextAccessor;
            this.portalSettingsModel = portalSettingsModel;
            this.contextHolder = contextHolder;
        }

        public bool IsMobileOrMobileTablet()
        {
            // A user forced to the mobile display always gets it. Otherwise a "Mobile" user agent
            // counts only when it is not an iPad, since iPad agents may also contain "Mobile". An
            // iPad gets the mobile portal only when the portal setting asks for it.
            return LoadForceMobilePortal() || (IsMobileRequest() && !IsTablet()) || IsUseMobilePortalonTablet();
        }

        /// <summary>
        /// Returns true if the device is a tablet or the user is forced to the tablet portal.
        /// </summary>
        public bool IsTabletOrForceTablet()
        {
            return LoadForceTabletPortal() || IsTablet();
        }

        /// <summary>
        /// Returns the style sheet path for the current device and user.
        /// </summary>
        public string GetStyleSheetPath()
        {
            // The release number goes into the query string, so the style sheet URL changes with
            // it and cached copies are not reused. The mobile sheet carries none.
            var releaseNumber = "7.3.0.67667";
            //if mobile device return Mobile Style Sheet
            if (IsMobileOrMobileTablet())
                return "~/styles/mobilestyles.css";

            //if we are in a logged person, and if they are in studio - return regular style sheet
            var portalUser = contextHolder.GetCurrentUserContext();
            // With no user context, the user portal style sheet is returned.
            if (portalUser != null && portalUser.StudioPortal)
            {
                return "~/styles/studio.css?r=" + releaseNumber;
            }
            else
            {
                return "~/styles/UserPortal.css?r=" + releaseNumber;
            }
        }

        /// <summary>
        /// Determines if a view is present.
        /// </summary>
        public bool CheckViewIsPresent(string viewName)
        {
            var viewResult = false;
            if (!string.IsNullOrEmpty(viewName))
            {
                // Needs an active HttpContext. With no executing file path, viewName must resolve
                // on its own as a name or app-relative path.
                var viewEngine = contextAccessor.HttpContext.RequestServices.GetRequiredService<ICompositeViewEngine>();
                viewResult = viewEngine.GetView(null, viewName, true).Success;
            }

            return viewResult;
        }

        /// <summary>
        /// Returns the value of the force mobile portal for the current user. 
        /// </summary>
        private bool LoadForceMobilePortal()
        {
            var portalUser = contextHolder.GetCurrentUserContext();
            return portalUser != null && portalUser.DisplayType == DisplayType.HtmlMobile;
        }

        /// <summary>
        /// Returns the value of the force tablet portal for the current user. 
        /// </summary>
        private bool LoadForceTabletPortal()
        {
            var portalUser = contextHolder.GetCurrentUserContext();
            return portalUser != null && portalUser.DisplayType == DisplayType.HtmlTablet;
        }

        /// <summary>
        /// Returns true if user agent's containg the term "Mobile". This tests to true for 
        /// both mobile and tablet devices.
        /// </summary>
        private bool IsMobileRequest()
        {
            var userAgent = GetUserAgent();
            return !string.IsNullOrEmpty(userAgent) && (userAgent.IndexOf("Mobile", StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>
        /// Returns true if the  user agent contains the term "iPad".
        /// </summary>
        private bool IsTablet()
        {
            var userAgent = GetUserAgent();
            // Only "iPad" counts as a tablet; other tablets are seen only through "Mobile".
            return !string.IsNullOrEmpty(userAgent) && (userAgent.IndexOf("iPad", StringComparison.OrdinalIgnoreCase) >= 0);
        }
        

        /// <summary>
        /// Returns a value determining whether the portal settings are to use 
        /// the mobile portal on tablet devices.
        /// </summary>
        private bool IsUseMobilePortalonTablet()
        {
            return IsTablet() && portalSettingsModel.PortalSettings.UseMobilePortalonTablet;
        }

        /// <summary>
        /// Builds the user agent string.
        /// </summary>
        private string GetUserAgent()
        {
            // A missing header gives null; repeated header values are joined with commas.
            return (string) this.contextAccessor.HttpContext.Request.Headers["user-agent"];
        }
    }
}
