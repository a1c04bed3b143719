using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;
using RalroRel.Utilities;
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.FileReference;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Microsoft.AspNetCore.Http;

namespace RalroRel.Helpers
{
    /// <summary>
    /// Helpers of the portal's controllers, view components and middlewares.
    /// </summary>
    public static class Helpers
    {
        public const int DEFAULT_CHUNK_SIZE = 50000;

        private static readonly Regex EncodedStyleAndScriptTagRegex = new Regex(@"&lt;(\s*/?\s*(script|style))", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <summary>
        /// True for a request sent by script (XMLHttpRequest), which cannot follow a redirect.
        /// </summary>
        public static bool IsAjaxRequest(this HttpRequest request)
        {
            return request != null && request.Headers["X-Requested-With"] == "XMLHttpRequest";
        }

        /// <summary>
        /// Writes data from startPosition on to the response, chunkSize bytes at a time.
        /// </summary>
        public static void DownloadFileInChunks(HttpContext context, byte[] data, int startPosition = 0, int chunkSize = DEFAULT_CHUNK_SIZE)
        {
            if (data == null)
                return;

            for (int position = startPosition; position < data.Length; position += chunkSize)
            {
                context.Response.Body.Write(data, position, Math.Min(chunkSize, data.Length - position));
                context.Response.Body.Flush();
            }
        }

        /// <summary>
        /// Writes length bytes of a stored file, from startPosition on, to the response, reading and
        /// writing chunkSize bytes at a time so that a large file is never held in memory whole.
        /// </summary>
        public static void DownloadFileInChunks(HttpContext context, FileReference file, long length, long startPosition = 0, int chunkSize = DEFAULT_CHUNK_SIZE)
        {
            AbstractUserContext userContext = UserContextHolder.GetCurrent();
            long end = startPosition + length;
            for (long position = startPosition; position < end; position += chunkSize)
            {
                int size = (int)Math.Min(chunkSize, end - position);
                FileData chunk = FileReferenceService.Instance.GetData(userContext, file, (int)position, size);
                if (chunk?.Contents == null || chunk.Contents.Length == 0)
                    break;
                context.Response.Body.Write(chunk.Contents, 0, chunk.Contents.Length);
                context.Response.Body.Flush();
            }
        }

        /// <summary>
        /// The path segment that follows the segment named key (compared without case), e.g. the
        /// service name after "Rest" in /Primary/REST/AccountService/GetAccount. Null when there is none.
        /// </summary>
        public static string GetServiceValueFromUrl(string url, string key)
        {
            if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(key))
                return null;

            string[] segments = url.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            int index = Array.FindIndex(segments, s => s.Equals(key, StringComparison.OrdinalIgnoreCase));
            return index >= 0 && index + 1 < segments.Length ? segments[index + 1] : null;
        }

        /// <summary>
        /// One DataPair per query key, its value the key's value as text.
        /// </summary>
        public static List<DataPair> ConvertToDataPair(IQueryCollection query)
        {
            if (query == null)
                return null;

            List<DataPair> pairs = new List<DataPair>();
            foreach (string key in query.Keys)
            {
                pairs.Add(new DataPair(key, (string)query[key]));
            }
            return pairs;
        }

        /// <summary>
        /// The name of the primary instance, which portal urls carry after the virtual path.
        /// </summary>
        public static string GetInstanceNameAsPrimary()
        {
            return Settings.GetSettings().DefaultInstanceName;
        }

        /// <summary>
        /// The ".Mobile.cshtml" variant of a view on a mobile device when that view exists, else the
        /// view itself.
        /// </summary>
        public static string GetView(DeviceUtilities deviceUtilities, string viewPath)
        {
            if (deviceUtilities != null && viewPath != null && viewPath.EndsWith(".cshtml", StringComparison.OrdinalIgnoreCase) && deviceUtilities.IsMobileOrMobileTablet())
            {
                string mobileViewPath = viewPath.Substring(0, viewPath.Length - ".cshtml".Length) + ".Mobile.cshtml";
                if (deviceUtilities.CheckViewIsPresent(mobileViewPath))
                    return mobileViewPath;
            }
            return viewPath;
        }

        /// <summary>
        /// Gives back the '/', '.' and '&amp;' that a page name carries encoded in a url.
        /// </summary>
        public static string GetDecodedPageName(string pageName)
        {
            if (String.IsNullOrEmpty(pageName))
                return pageName;

            return pageName.Replace("~|~", "/").Replace("|~|", ".").Replace("||~", "&");
        }

        /// <summary>
        /// Gives back the '&lt;' of script and style tags that a stored name carries encoded.
        /// </summary>
        public static string DecodeStyleAndScriptTag(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            return EncodedStyleAndScriptTagRegex.Replace(text, "<$1");
        }

        /// <summary>
        /// A sample value of a type for an example url: the configured default value when there is
        /// one, else the zero value of a value type, else "null". It is HTML-encoded.
        /// </summary>
        public static string GetDefault(DecisionsType type, DataPair dataPair = null)
        {
            if (dataPair != null)
                return HttpUtility.HtmlEncode(dataPair.OutputValue);

            QuameVex quameVex = type as QuameVex;
            Type nativeType = quameVex != null ? TypeUtilities.FindTypeByFullName(quameVex.FullName, true) : null;
            if (nativeType == typeof(char))
                return "0";
            if (nativeType != null && !nativeType.IsNullable() && nativeType.IsValueType)
                return HttpUtility.HtmlEncode(Activator.CreateInstance(nativeType));
            return "null";
        }
    }
}
