// Stand-in for Okta.Core (not served): the HTTP side of the clients: requests with the SSWS token, JSON
// bodies, error answers as OktaException, and the "next" link of paged lists.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Okta.Core.Clients
{
	internal class ApiConnection
	{
		private static readonly HttpClient HTTP = new HttpClient();
		private static readonly Regex NEXT_LINK = new Regex("<([^>]+)>\\s*;\\s*rel=\"next\"");

		private readonly string apiToken;
		private readonly Uri baseUri;

		internal ApiConnection(string apiToken, Uri baseUri)
		{
			this.apiToken = apiToken;
			this.baseUri = baseUri;
		}

		internal Uri Resolve(string relative)
		{
			return new Uri(baseUri, relative);
		}

		internal T Send<T>(HttpMethod method, Uri uri, object body)
		{
			Uri next;
			return Deserialize<T>(Send(method, uri, body, out next));
		}

		internal string Send(HttpMethod method, Uri uri, object body, out Uri nextPage)
		{
			using (HttpRequestMessage request = new HttpRequestMessage(method, uri))
			{
				request.Headers.Authorization = new AuthenticationHeaderValue("SSWS", apiToken);
				request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
				if (body != null)
				{
					string json = JsonConvert.SerializeObject(body, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
					request.Content = new StringContent(json, Encoding.UTF8, "application/json");
				}
				using (HttpResponseMessage response = HTTP.Send(request))
				{
					string text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
					if (!response.IsSuccessStatusCode)
					{
						throw ToException(text, (int)response.StatusCode);
					}
					nextPage = null;
					IEnumerable<string> links;
					if (response.Headers.TryGetValues("Link", out links))
					{
						Match match = links.Select(l => NEXT_LINK.Match(l)).FirstOrDefault(m => m.Success);
						if (match != null)
						{
							nextPage = new Uri(match.Groups[1].Value);
						}
					}
					return text;
				}
			}
		}

		internal static T Deserialize<T>(string json)
		{
			return string.IsNullOrWhiteSpace(json) ? default(T) : JsonConvert.DeserializeObject<T>(json);
		}

		private static OktaException ToException(string text, int status)
		{
			try
			{
				JObject error = JObject.Parse(text);
				return new OktaException((string)error["errorCode"], (string)error["errorSummary"], (string)error["errorId"],
					error["errorCauses"] == null ? null : error["errorCauses"].ToObject<List<ErrorCause>>(), status);
			}
			catch (JsonException)
			{
				return new OktaException("HTTP" + status, string.IsNullOrEmpty(text) ? "HTTP status " + status : text, null, null, status);
			}
		}
	}

	/// <summary>
	/// A client of one list resource of the API (users, groups, members of a group, groups of a user).
	/// </summary>
	public abstract class ApiClient<T>
	{
		internal ApiClient(ApiConnection connection, string resourcePath)
		{
			Connection = connection;
			ResourcePath = resourcePath;
		}

		internal ApiConnection Connection { get; private set; }

		internal string ResourcePath { get; private set; }

		/// <summary>
		/// A page of the list: the first (nextPage null) or the one a previous page linked to.
		/// </summary>
		public PagedResults<T> GetList(Uri nextPage = null, int pageSize = 200)
		{
			Uri uri = nextPage ?? Connection.Resolve(ResourcePath + "?limit=" + pageSize);
			Uri next;
			string json = Connection.Send(HttpMethod.Get, uri, null, out next);
			return new PagedResults<T>(ApiConnection.Deserialize<T[]>(json) ?? new T[0], next);
		}
	}
}
