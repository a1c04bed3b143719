/*
 * Builds portal URLs from the PortalBaseUrl setting, inserting the instance's AppDomainName unless
 * told to skip it.
 */
using System;

namespace TorveNor.ServiceLayer.Services.Portal
{
    public static class PortalHelper
    {
        public static string MakePortalUrl(string relativeUrl, bool skipInstanceName = false)
        {
            if (String.IsNullOrEmpty(relativeUrl))
                throw new System.ArgumentException("relativeUrl cannot be null nor empty", "relativeUrl");

            string baseUrl = Settings.GetSettings().PortalBaseUrl;
            if (String.IsNullOrEmpty(baseUrl))
                throw new LoggedException("PortalBaseUrl setting have not been set.");

            baseUrl = baseUrl.TrimEnd('/');
            if (!skipInstanceName)
                baseUrl += "/" + Settings.InstanceSettings.AppDomainName;
            return baseUrl + "/" + relativeUrl.TrimStart('/');
        }

        /// <summary>
        /// Returns only the path and query of the full URL, for example "/app/x/y".
        /// </summary>
        public static string GetAbsolutePath(string relativeUrl)
        {
            var url = new Uri(PortalHelper.MakePortalUrl(relativeUrl));
            return url.PathAndQuery;
        }

        public static string GetBaseUrlScheme()
        {
            var uri = new Uri(GetBaseUrl());
            return uri.Scheme;
        }

        public static string GetBaseUrl()
        {
            return Settings.GetSettings().PortalBaseUrl;
        }

        public static string GetMVCBaseUrl()
        {
            string retVal = GetBaseUrl();
            if (retVal.EndsWith("/"))
            {
                retVal = retVal.Trim('/');
            }
            return retVal + "/H/";
        }

    }
}
