// Stand-in for the HubSpot API server: contacts (v1) and companies (v2) kept in memory, served with
// HttpListener to callers that give the access token ("Authorization: <scheme> <token>").
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace HubSpot.Api
{
	public class HubSpotApiServer : IDisposable
	{
		private readonly HttpListener listener = new HttpListener();
		private readonly string accessToken;
		private readonly Records contacts = new Records("vid", "property");
		private readonly Records companies = new Records("companyId", "name");

		/// <summary>
		/// Serves on prefix (e.g. http://localhost:5090/) to the callers that give accessToken.
		/// </summary>
		public HubSpotApiServer(string prefix, string accessToken)
		{
			this.accessToken = accessToken;
			listener.Prefixes.Add(prefix);
			listener.Start();
			Task.Run(Serve);
		}

		private async Task Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try { context = await listener.GetContextAsync(); }
				catch (Exception) { return; }
				HttpStatusCode status = HttpStatusCode.OK;
				JsonNode answer;
				try
				{
					string authorization = context.Request.Headers["Authorization"] ?? "";
					// Only the last space-separated word is compared, so any scheme, or a bare
					// token, is accepted. HubSpot expects a Bearer token.
					if (authorization.Split(' ').Last() != accessToken)
						(status, answer) = (HttpStatusCode.Unauthorized, Error("Authentication credentials not found."));
					else
						(status, answer) = Answer(context.Request.HttpMethod, context.Request.Url.AbsolutePath.TrimEnd('/'), context.Request.QueryString,
							new StreamReader(context.Request.InputStream).ReadToEnd());
				}
				catch (Exception e)
				{
					(status, answer) = (HttpStatusCode.BadRequest, Error(e.Message));
				}
				context.Response.StatusCode = (int)status;
				if (answer != null)
				{
					byte[] body = Encoding.UTF8.GetBytes(answer.ToJsonString());
					context.Response.ContentType = "application/json;charset=utf-8";
					context.Response.OutputStream.Write(body, 0, body.Length);
				}
				context.Response.Close();
			}
		}

		private (HttpStatusCode, JsonNode) Answer(string method, string path, System.Collections.Specialized.NameValueCollection query, string body)
		{
			Match match;
			if (path == "/contacts/v1/contact" && method == "POST")
			{
				JsonObject properties = contacts.Properties(body);
				string email = (string)properties["email"]?["value"];
				if (email != null && contacts.Find("email", email) != null)
					return (HttpStatusCode.Conflict, Error("Contact already exists"));
				return (HttpStatusCode.OK, contacts.Create(properties));
			}
			if ((match = Regex.Match(path, "^/contacts/v1/contact/(vid|email)/([^/]+)/profile$")).Success)
			{
				JsonObject contact = match.Groups[1].Value == "vid" ? contacts.Get(long.Parse(match.Groups[2].Value)) : contacts.Find("email", Uri.UnescapeDataString(match.Groups[2].Value));
				if (contact == null)
					return (HttpStatusCode.NotFound, Error("contact does not exist"));
				if (method == "POST")
				{
					contacts.Update(contact, contacts.Properties(body));
					return (HttpStatusCode.NoContent, null);
				}
				// The profile holds only the id field and properties. HubSpot's v1 profile also
				// carries identity profiles, merged vids and portal data.
				return (HttpStatusCode.OK, contact);
			}
			if ((match = Regex.Match(path, "^/contacts/v1/lists/(all/contacts/all|all/contacts/recent|recently_updated/contacts/recent)$")).Success)
			{
				// In the recent lists the offset is a position in the date order, and no
				// time-offset is returned. HubSpot pages those lists with both vid-offset and
				// time-offset.
				string order = match.Groups[1].Value == "all/contacts/all" ? null : match.Groups[1].Value.StartsWith("all") ? "created" : "modified";
				// Every listed record comes back with all its properties. HubSpot's v1
				// all-contacts list returns only a few properties unless the caller names them.
				return (HttpStatusCode.OK, contacts.Page(order, query["vidOffset"], query["count"], "contacts", "has-more", "vid-offset"));
			}
			if (path == "/companies/v2/companies" && method == "POST")
				return (HttpStatusCode.OK, companies.Create(companies.Properties(body)));
			if (path == "/companies/v2/companies/paged")
				return (HttpStatusCode.OK, companies.Page(null, query["offset"], query["limit"], "companies", "has-more", "offset"));
			if ((match = Regex.Match(path, "^/companies/v2/companies/recent/(created|modified)$")).Success)
				return (HttpStatusCode.OK, companies.Page(match.Groups[1].Value, query["offset"], query["count"], "results", "hasMore", "offset"));
			if ((match = Regex.Match(path, "^/companies/v2/companies/(\\d+)$")).Success)
			{
				JsonObject company = companies.Get(long.Parse(match.Groups[1].Value));
				if (company == null)
					return (HttpStatusCode.NotFound, Error("company does not exist"));
				if (method == "PUT")
					companies.Update(company, companies.Properties(body));
				return (HttpStatusCode.OK, company);
			}
			return (HttpStatusCode.NotFound, Error("No endpoint for " + method + " " + path));
		}

		private static JsonObject Error(string message)
		{
			return new JsonObject { ["status"] = "error", ["message"] = message };
		}

		public void Dispose()
		{
			listener.Close();
		}

		/// <summary>
		/// Records of one kind: each has its id field and "properties" (name to {"value", "timestamp"});
		/// requests name a property by nameField ({"properties": [{nameField: n, "value": v}]}).
		/// </summary>
		private class Records
		{
			private readonly List<JsonObject> records = new List<JsonObject>();
			private readonly string idField;
			private readonly string nameField;

			internal Records(string idField, string nameField)
			{
				this.idField = idField;
				this.nameField = nameField;
			}

			internal JsonObject Properties(string body)
			{
				JsonObject properties = new JsonObject();
				foreach (JsonNode property in JsonNode.Parse(body)["properties"].AsArray())
					properties[(string)property[nameField]] = new JsonObject { ["value"] = property["value"]?.ToString() };
				return properties;
			}

			internal JsonObject Create(JsonObject properties)
			{
				lock (records)
				{
					JsonObject record = new JsonObject { [idField] = (long)(records.Count + 1), ["properties"] = new JsonObject() };
					Update(record, properties);
					record["properties"]["createdate"] = record["properties"]["lastmodifieddate"].DeepClone();
					records.Add(record);
					return record;
				}
			}

			internal void Update(JsonObject record, JsonObject properties)
			{
				lock (records)
				{
					long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
					foreach (KeyValuePair<string, JsonNode> property in properties.ToList())
						record["properties"][property.Key] = new JsonObject { ["value"] = property.Value["value"]?.DeepClone(), ["timestamp"] = now };
					record["properties"]["lastmodifieddate"] = new JsonObject { ["value"] = now.ToString() };
				}
			}

			internal JsonObject Get(long id)
			{
				lock (records)
					return records.FirstOrDefault(r => (long)r[idField] == id);
			}

			internal JsonObject Find(string property, string value)
			{
				lock (records)
					return records.FirstOrDefault(r => string.Equals((string)r["properties"][property]?["value"], value, StringComparison.OrdinalIgnoreCase));
			}

			/// <summary>
			/// One page after the offset (an id in id order, a position in date order), newest first
			/// when ordered by the "created" or "modified" date; 20 records unless count says.
			/// </summary>
			internal JsonObject Page(string order, string offset, string count, string recordsField, string hasMoreField, string offsetField)
			{
				lock (records)
				{
					IEnumerable<JsonObject> ordered = order == null ? records
						: records.OrderByDescending(r => long.Parse((string)r["properties"][order == "created" ? "createdate" : "lastmodifieddate"]["value"])).ThenByDescending(r => (long)r[idField]);
					long start = string.IsNullOrEmpty(offset) ? 0 : long.Parse(offset);
					List<JsonObject> after = order == null ? ordered.Where(r => (long)r[idField] > start).ToList() : ordered.Skip((int)start).ToList();
					// The count is not capped. HubSpot limits the size of a page.
					int size = string.IsNullOrEmpty(count) ? 20 : int.Parse(count);
					List<JsonObject> page = after.Take(size).ToList();
					long next = order == null ? (page.Count == 0 ? start : (long)page.Last()[idField]) : start + page.Count;
					return new JsonObject
					{
						[recordsField] = new JsonArray(page.Select(r => r.DeepClone()).ToArray()),
						[hasMoreField] = after.Count > size,
						[offsetField] = next
					};
				}
			}
		}
	}
}
