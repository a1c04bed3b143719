/*
 * Holds a per-thread portal base URL, so each thread must call Setup before MakePortalUrl, or
 * MakePortalUrl throws.
 */
using System;

namespace TorveNor.ServiceLayer.Services.Portal
{
    public class PortalRequest
    {
        [ThreadStatic]
        private static string baseUrl;
        public static string BaseUrl { get { return baseUrl; } }

        public static void Setup(string portalUrl)
        {
            if (String.IsNullOrEmpty(portalUrl))
                throw new System.ArgumentException("portalUrl cannot be null nor empty", "portalUrl");
            if (!Uri.IsWellFormedUriString(portalUrl, UriKind.Absolute))
                throw new System.ArgumentException("'{0}' is not a valid absolute url", "portalUrl");

            var index = portalUrl.LastIndexOf('/');
            if (index <= portalUrl.IndexOf("//", StringComparison.Ordinal) + 1)
                index = portalUrl.Length;

            baseUrl = portalUrl.Substring(0, index);
        }

        public static string MakePortalUrl(string relativeUrl)
        {
            if (String.IsNullOrEmpty(BaseUrl))
                throw new LoggedException("Portal BaseUrl has not been specified");

            return BaseUrl.TrimEnd('/') + "/" + relativeUrl.TrimStart('/');
        }
    }
}
