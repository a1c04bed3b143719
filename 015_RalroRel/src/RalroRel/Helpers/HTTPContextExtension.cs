/*
 * Extension methods on HttpRequest and HttpContext that build portal URLs, read request values and
 * manage cookies. GetVirtualPath is the root that the other URL builders extend: it uses the
 * configured ForceBaseURI when that is set, and otherwise the request's scheme, host and path
 * base. The instance name is looked up in the query string, then in a cookie, then in the instance
 * settings. Cookie writes and deletes take their options from GetCookieOptions, whose path, Secure
 * flag and SameSite mode come from the request and settings, and the JSON and string forms
 * serialize those same options.
 */
using RalroRel;
using RalroRel.Utilities;
using TorveNor;
using TorveNor.ServiceLayer;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;

namespace RalroRel.Helpers
    {
    public static class HttpContextExtension
        {
        /// <summary>
        /// Key used for the instance name in both the query string and the cookie that
        /// GetCurrentInstanceName reads.
        /// </summary>
        public const string INSTANCE_NAME_PARAM = "InstanceName";

        public static string GetVirtualPath(this HttpRequest httpRequest)
            {
            string root;
            // A non-blank ForceBaseURI replaces anything taken from the request, so the root is
            // then the same for every request.
            if (!string.IsNullOrWhiteSpace(Settings.GetSettings().ForceBaseURI))
                {
                root = Settings.GetSettings().ForceBaseURI;
                }
            else
                {
                // Scheme, "://", host with any port, then PathBase, with no trailing slash;
                // callers rely on that when they append "/" and a segment.
                root = string.Format("{0}://{1}{2}", httpRequest.Scheme, httpRequest.Host, httpRequest.PathBase);
                }
            return root;
            }

        /// <summary>
        /// The instance segment here always comes from DefaultInstanceName in settings, unlike
        /// GetPortalBaseUrlWithInstanceName, which reads it from the request.
        /// </summary>
        public static string GetPortalBaseUrl(this HttpRequest httpRequest, ContextHolder contextHolder, DeviceUtilities deviceUtilities)
            {
            string mainPath = httpRequest.GetVirtualPath();
            string instanceName = Settings.GetSettings().DefaultInstanceName;
            string versionType = "H";


            // The checks run in order and the first match wins: mobile, then tablet, then studio
            // portal, otherwise "H". A null deviceUtilities skips both device checks, and a null
            // contextHolder skips the studio check.
            if (deviceUtilities != null && deviceUtilities.IsMobileOrMobileTablet())
                {
                versionType = "M"; // Mobile Version
                }
            else if (deviceUtilities != null && deviceUtilities.IsTabletOrForceTablet())
                {
                versionType = "T"; // Tablet Version
                }
            else if (contextHolder != null && contextHolder.IsStudioPortal())
            {
                versionType = "StudioH"; // Horizontal Version in Studio Portal
            }

            // For example, root R, DefaultInstanceName "Main" and a tablet device give "R/Main/T".
            return mainPath + "/" + instanceName + "/" + versionType;
            }

        public static string GetPortalApiUrl(this HttpRequest httpRequest)
            {
            // The trailing slash lets callers append a service path directly, as
            // ImageInfoExtension does with "FileReferenceService/JS/DownloadFile".
            return httpRequest.GetPortalBaseUrlWithInstanceName() + "/API/";
            }

        public static string GetPortalBaseUrlWithInstanceName(this HttpRequest httpRequest)
            {
            return httpRequest.GetVirtualPath() + "/" + httpRequest.GetCurrentInstanceName();
            }

        public static bool IsMobileOrForceMobile(this HttpRequest httpRequest)
            {
            return false;
            }

        /// <summary>
        /// The sources are tried in a fixed order (query string, form, headers, cookies) and the
        /// first non-empty value wins. An empty string counts as missing, and null is returned when
        /// no source has the key.
        /// </summary>
        public static string GetValue(this HttpRequest httpRequest, string key)
            {
            string value = httpRequest.Query[key];

            // The form is read only for POST requests with a form content type, because reading
            // Form on other content types throws in ASP.NET Core.
            if (String.IsNullOrEmpty(value) && httpRequest.Method == "POST" && httpRequest.HasFormContentType)
                {
                value = httpRequest.Form[key];
                }

            if (String.IsNullOrEmpty(value))
                {
                value = httpRequest.Headers[key];
                }

            if (String.IsNullOrEmpty(value))
                {
                value = httpRequest.Cookies[key];
                }

            return value;
            }

        public static bool IsIEBrowser(this HttpRequest httpRequest)
            {
            string browserInfo = httpRequest.Headers["User-Agent"];
            // Both the "MSIE" and "Trident" tokens are checked. A missing User-Agent header
            // converts to null, so the result is false.
            return browserInfo != null && (browserInfo.Contains("MSIE") || browserInfo.Contains("Trident"));
            }

        public static string GetCurrentUserName(this HttpContext context)
            {
            // Returns null when the context, the user or a Name claim is missing; when there are
            // several Name claims, the first one's value is used.
            return context?.User?.Claims?.FirstOrDefault(t => t.Type == ClaimTypes.Name)?.Value;
            }

        //gets path without query string
        public static string GetBasePath(this HttpRequest request)
            {
            return request.PathBase.Value + "/" + request.Path.Value;
            }

        /// <summary>
        /// Resolution order is query string, then cookie, then the AppDomainName from instance
        /// settings, so a query value overrides a cookie for this request only.
        /// </summary>
        public static string GetCurrentInstanceName(this HttpRequest request)
            {
            string instanceParam = request.Query[INSTANCE_NAME_PARAM];

            if (string.IsNullOrEmpty(instanceParam))
                {
                instanceParam = request.Cookies[INSTANCE_NAME_PARAM];
                }

            if (string.IsNullOrEmpty(instanceParam))
                {
                instanceParam = Settings.InstanceSettings.AppDomainName;
                }
            return instanceParam;
            }

        public static async Task WriteCustomResponse(this HttpContext context, string responseMessage, int statusCode)
            {
            // The status code is set before any body is written, because headers go out once the
            // response starts.
            context.Response.StatusCode = statusCode;
            await context.Response.WriteAsync(responseMessage);
            }


        public static void AddCookie(this HttpContext context, string key, string value)
            {
            // Uses the shared options so that the path matches the one DeleteCookie sends; a
            // browser removes a cookie only when the path matches.
            context.Response.Cookies.Append(key,value,GetCookieOptions(context));
            }

        public static void DeleteCookie(this HttpContext context, string key)
            {
            context.Response.Cookies.Delete(key, GetCookieOptions(context));
            }

        /// <summary>
        /// Maps the settings enum onto ASP.NET Core's SameSiteMode one to one; any other value
        /// throws.
        /// </summary>
        private static SameSiteMode ToSameSiteMode(this SameSiteCookieMode sameSiteCookieMode)
            {
            switch (sameSiteCookieMode)
                {
                case SameSiteCookieMode.Unspecified:
                    return SameSiteMode.Unspecified;
                case SameSiteCookieMode.None:
                    return SameSiteMode.None;
                case SameSiteCookieMode.Lax:
                    return SameSiteMode.Lax;
                case SameSiteCookieMode.Strict:
                    return SameSiteMode.Strict;
                default:
                    throw new Exception("UnKnown cookie mode");
                }

            }

        public static CookieOptions GetCookieOptions(this HttpContext context,CookieOptions options = null)
            {
            if (options == null)
                {
                options = new CookieOptions();
                }
            // The path is "/" plus PathBase with leading slashes removed, so PathBase "/app" gives
            // "/app" and an empty PathBase gives "/".
            options.Path = "/" + context.Request.PathBase.Value.TrimStart('/');
            // Secure is set only when the current request came in over https.
            options.Secure = context.Request.Scheme == "https";
            options.SameSite = Settings.GetSettings().DefaultSameSiteCookieMode.ToSameSiteMode();
            return options;
            }

        public static string GetCookieOptionsAsJsonString(this HttpContext context)
            {
          // Property names are camel-cased, so for example Path becomes "path" and SameSite
          // becomes "sameSite".
          var json =  JsonConvert.SerializeObject(context.GetCookieOptions(), new JsonSerializerSettings()
                            {
                            ContractResolver = new CamelCasePropertyNamesContractResolver()
                            });
            return json;
            }

        public static string GetCookieOptionsAsString(this HttpContext context)
            {
            // The JSON is read back as a string dictionary, and each property becomes
            // ";name=value" in JSON order, so a non-empty result always starts with a semicolon.
            var options =  JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string,string>>(context.GetCookieOptionsAsJsonString());
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            foreach (var item in options)
                {
                builder.Append(";"+item.Key + "=" + item.Value);
                }
            return builder.ToString();
            }

        }
    }
