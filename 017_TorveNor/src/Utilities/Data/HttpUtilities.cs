using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using TorveNor.Data.DataTypes;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// Plain HTTP calls for flow steps and services, URL and form encoding, and the enciphering of
    /// secrets (certificates, passwords) that integrations store.
    /// </summary>
    public static class HttpUtilities
    {
        private const string ENCRYPTION_KEY_CATEGORY = "Integration";
        private const int ENCRYPTION_KEY_SIZE = 256;

        /// <summary>
        /// Builds a request for the URL. With a user name the request sends basic credentials;
        /// doNotUseDefaultProxy sends it directly instead of through the system proxy.
        /// </summary>
        public static HttpWebRequest CreateRequest(string url, string method, string userName = null, string password = null, bool doNotUseDefaultProxy = false, int requestTimeout = 100000)
        {
#pragma warning disable SYSLIB0014
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
#pragma warning restore SYSLIB0014
            request.Method = method;
            request.Timeout = requestTimeout;
            if (!string.IsNullOrEmpty(userName))
            {
                request.Credentials = new NetworkCredential(userName, password);
                request.PreAuthenticate = true;
            }
            if (doNotUseDefaultProxy)
            {
                request.Proxy = null;
            }
            return request;
        }

        /// <summary>
        /// Returns the response body as text; an error status throws the WebException.
        /// </summary>
        public static string GET(string uri, string userName = null, string password = null, bool doNotUseDefaultProxy = false)
        {
            HttpWebRequest request = CreateRequest(uri, "GET", userName, password, doNotUseDefaultProxy);
            return ReadResponse(request);
        }

        /// <summary>
        /// Posts contents as UTF-8 text and returns the response body.
        /// </summary>
        public static string POST(string uri, string contents, string userName = null, string password = null, bool doNotUseDefaultProxy = false)
        {
            HttpWebRequest request = CreateRequest(uri, "POST", userName, password, doNotUseDefaultProxy);
            byte[] body = Encoding.UTF8.GetBytes(contents ?? string.Empty);
            request.ContentLength = body.Length;
            using (Stream requestStream = request.GetRequestStream())
            {
                requestStream.Write(body, 0, body.Length);
            }
            return ReadResponse(request);
        }

        private static string ReadResponse(HttpWebRequest request)
        {
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }

        public static string UrlDecode(string value)
        {
            return WebUtility.UrlDecode(value);
        }

        /// <summary>
        /// Writes each public readable property as name=value, joined by '&amp;', both URL encoded;
        /// a null value is written as an empty value. A null object gives an empty string.
        /// </summary>
        public static string SerializeObjectToFormUrlEncoded(object value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            List<string> pairs = new List<string>();
            foreach (PropertyInfo property in value.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || property.GetIndexParameters().Length > 0)
                {
                    continue;
                }
                object propertyValue = property.GetValue(value);
                pairs.Add(WebUtility.UrlEncode(property.Name) + "=" + WebUtility.UrlEncode(propertyValue == null ? string.Empty : Convert.ToString(propertyValue, System.Globalization.CultureInfo.InvariantCulture)));
            }
            return string.Join("&", pairs);
        }

        /// <summary>
        /// Enciphers a secret with this installation's integration key, as a hex string.
        /// </summary>
        public static string EncipherString(string value)
        {
            if (value == null)
            {
                return null;
            }
            EncryptionHelper helper = new EncryptionHelper { Encoding = Encoding.UTF8 };
            return EncryptionHelper.ToHexString(helper.EncryptString(GetKey(), value, SymetricalCryptographyTypes.Aes));
        }

        public static string DecipherString(string value)
        {
            if (value == null)
            {
                return null;
            }
            EncryptionHelper helper = new EncryptionHelper { Encoding = Encoding.UTF8 };
            return helper.DecryptString(GetKey(), EncryptionHelper.FromHexString(value), SymetricalCryptographyTypes.Aes);
        }

        /// <summary>
        /// Replaces the file's contents with their enciphered form, in place.
        /// </summary>
        public static void EncipherFileDataContents(FileData file)
        {
            if (file == null || file.Contents == null)
            {
                return;
            }
            EncryptionHelper helper = new EncryptionHelper();
            file.Contents = helper.EncryptByteArray(GetKey(), file.Contents, SymetricalCryptographyTypes.Aes);
        }

        /// <summary>
        /// Returns a new file holding the plain contents; the given file keeps its enciphered form.
        /// </summary>
        public static FileData DecipherFileDataContents(FileData file)
        {
            if (file == null || file.Contents == null)
            {
                return file;
            }
            EncryptionHelper helper = new EncryptionHelper();
            return new FileData(file.FileName, helper.DecryptByteArray(GetKey(), file.Contents, SymetricalCryptographyTypes.Aes));
        }

        private static byte[] GetKey()
        {
            return EncryptionKeys.Instance.GetKey(ENCRYPTION_KEY_CATEGORY, SymetricalCryptographyTypes.Aes, ENCRYPTION_KEY_SIZE);
        }
    }
}
