using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace JaltaTec.UnitTests.Tests.Portal
{
	/// <summary>
	/// The HTTP requests the portal tests make to the running portal. Parameters go in the query
	/// string of a GET and form-encoded in the body of a POST; a response with an error status
	/// throws a WebException, as HttpWebRequest does. Internal, so the runner takes none of them
	/// for a test.
	/// </summary>
	public partial class PortalURLTests
	{
		internal static WebResponse MakeGETWebRequest(string url, Dictionary<string, string> parameters = null)
		{
			string query = EncodeParameters(parameters);
			if (query.Length > 0)
				url += (url.Contains("?") ? "&" : "?") + query;
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
			request.Method = "GET";
			return request.GetResponse();
		}

		internal static string MakeGetRequestAndGetResponse(string url, Dictionary<string, string> parameters = null)
		{
			using (WebResponse response = MakeGETWebRequest(url, parameters))
				return ReadText(response);
		}

		internal static void ExecuteGetWebRequestWithNoResponse(string url, Dictionary<string, string> parameters = null)
		{
			MakeGETWebRequest(url, parameters).Dispose();
		}

		/// <summary>
		/// Posts body as it is (JSON, or XML when it starts with '&lt;'); configure may change the
		/// request before it is sent.
		/// </summary>
		internal static WebResponse MakePostRequestRaw(string url, string body, Action<HttpWebRequest> configure = null)
		{
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
			request.Method = "POST";
			request.ContentType = (body ?? string.Empty).TrimStart().StartsWith("<") ? "text/xml" : "application/json";
			configure?.Invoke(request);
			byte[] bytes = Encoding.UTF8.GetBytes(body ?? string.Empty);
			using (Stream stream = request.GetRequestStream())
				stream.Write(bytes, 0, bytes.Length);
			return request.GetResponse();
		}

		internal static string MakePostRequestAndGetResponseText(string url, Dictionary<string, string> parameters)
		{
			using (WebResponse response = MakePostRequestRaw(url, EncodeParameters(parameters), request => request.ContentType = "application/x-www-form-urlencoded"))
				return ReadText(response);
		}

		internal static void ExecutePostWebRequestWithNoResponse(string url, Dictionary<string, string> parameters)
		{
			MakePostRequestAndGetResponseText(url, parameters);
		}

		private static string EncodeParameters(Dictionary<string, string> parameters)
		{
			if (parameters == null)
				return string.Empty;
			return string.Join("&", parameters.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? string.Empty)));
		}

		private static string ReadText(WebResponse response)
		{
			using (StreamReader reader = new StreamReader(response.GetResponseStream()))
				return reader.ReadToEnd();
		}
	}
}
