/*
 * Sends a WebHookRequest over HTTP with WebRequest. Send turns any exception from building or
 * sending into a logged warning and a false result; on success it reads the response body to the
 * end, discards it, and returns true. SendRequest puts Data into the query string for GET, and
 * into a JSON body together with the headers for POST.
 */
using ICSharpCode.SharpZipLib;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Mime;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using System.Net.Mail;
using TorveNor.Design.WebHooks;

namespace TorveNor.Design.WebHooks
{
    public static class WebHookUtility
    {
        private static Log LOG = new Log(typeof(WebHookUtility));

        public static bool Send(WebHookRequest action)
        {
            WebResponse response;
            try
            {
                response = SendRequest(action);
            }
            catch (Exception e)
            {
                LOG.Warn(e, "Error sending webhook");
                return false;
            }

            using (Stream stream = response.GetResponseStream())
            using (StreamReader sr = new StreamReader(stream, Encoding.UTF8))
            {
                sr.ReadToEnd();
            }
            return true;
        }
        private static WebResponse SendRequest(WebHookRequest action)
        {
            // Each Data entry is appended to action.Url, which changes the request object: Url
            // "base" with Data {a:1, b:2} becomes "base/?a=1&b=2". The "/?" check decides whether
            // to start or continue the query, so sending the same request twice appends the
            // entries again.
            if (action.Type == RequestType.Get)
            {
                foreach (var p in action.Data)
                {
                    action.Url += action.Url.IndexOf("/?") == -1 ? $"/?{p.Key}={p.Value}" : $"&{p.Key}={p.Value}";
                }
            }
            WebRequest request = WebRequest.Create(action.Url);
            request.Method = action.Type.GetTypeString();

            // Headers and the JSON body are set only on this branch; a GET sends neither.
            if (action.Type == RequestType.Post)
            {
                request.ContentType = "application/json";

                foreach (var h in action.Headers)
                {
                    request.Headers.Add(h.Key, h.Value);
                }
                // Data is serialized as one JSON object keyed by entry name, and ContentLength is
                // the UTF-8 byte count rather than the string length.
                var json = JsonConvert.SerializeObject(action.Data);
                var bytes = Encoding.UTF8.GetBytes(json);
                request.ContentLength = bytes.Length;
                using (Stream writer = request.GetRequestStream())
                {
                    writer.Write(bytes, 0, bytes.Length);
                }
            }
            return request.GetResponse();
        }

        public static string GetTypeString(this RequestType type)
        {
            switch (type)
            {
                case RequestType.Post:
                    return "POST";
                case RequestType.Get:
                    return "GET";
                default:
                    // Any other request type gives an empty method string.
                    return "";
            }
        }
    }
}
