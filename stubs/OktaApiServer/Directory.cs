// Stand-in server: the organisation's users and groups, and the management API's operations on them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Web;

namespace OktaApiServer
{
	public class Answer
	{
		public int Status = 200;
		public JsonNode Body;
		public string Next;

		public static Answer Error(int status, string code, string summary)
		{
			return new Answer { Status = status, Body = new JsonObject { ["errorCode"] = code, ["errorSummary"] = summary, ["errorId"] = Guid.NewGuid().ToString("N"), ["errorCauses"] = new JsonArray() } };
		}

		public static Answer NotFound(string what)
		{
			return Error(404, "E0000007", "Not found: Resource not found: " + what);
		}
	}

	/// <summary>
	/// Users (found by id or login) move through Okta's statuses with the lifecycle calls; a user is
	/// deleted only once deprovisioned. Lists are paged with the "limit" and "after" parameters and a
	/// "next" link.
	/// </summary>
	public class Directory
	{
		private readonly string baseUrl;
		private readonly List<JsonObject> users = new List<JsonObject>();
		private readonly List<JsonObject> groups = new List<JsonObject>();
		private readonly HashSet<(string Group, string User)> members = new HashSet<(string, string)>();

		public Directory(string baseUrl)
		{
			this.baseUrl = baseUrl;
		}

		public Answer Handle(string method, Uri url, JsonNode body)
		{
			string[] path = url.AbsolutePath.Trim('/').Split('/').Skip(2).Select(Uri.UnescapeDataString).ToArray();
			var query = HttpUtility.ParseQueryString(url.Query);
			if (path.Length == 0) return Answer.NotFound(url.AbsolutePath);
			if (path[0] == "users") return Users(method, path, query, body, url);
			if (path[0] == "groups") return Groups(method, path, query, body, url);
			return Answer.NotFound(url.AbsolutePath);
		}

		private static string Now() => DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'");

		private static string NewId(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 17);

		private JsonObject User(string idOrLogin)
		{
			return users.FirstOrDefault(u => (string)u["id"] == idOrLogin || string.Equals((string)u["profile"]?["login"], idOrLogin, StringComparison.OrdinalIgnoreCase));
		}

		private JsonObject Group(string id) => groups.FirstOrDefault(g => (string)g["id"] == id);

		/// <summary>A page of the list from "after" (an index) on, at most "limit" long.</summary>
		private Answer Page(IEnumerable<JsonObject> all, System.Collections.Specialized.NameValueCollection query, Uri url)
		{
			List<JsonObject> list = all.ToList();
			int after = int.TryParse(query["after"], out int a) ? a : 0;
			int limit = int.TryParse(query["limit"], out int l) && l > 0 ? l : 200;
			Answer answer = new Answer { Body = new JsonArray(list.Skip(after).Take(limit).Select(x => x.DeepClone()).ToArray()) };
			if (after + limit < list.Count)
			{
				query["after"] = (after + limit).ToString();
				answer.Next = baseUrl + url.AbsolutePath + "?" + query;
			}
			return answer;
		}

		/// <summary>Filters of the form: field eq "value" (joined with "and"), on the user's fields.</summary>
		private static bool Matches(JsonObject user, string filter)
		{
			// Unlike Okta, only terms of the form field eq "value" are read, and every one of them
			// must hold. A term that uses another operator (such as sw or gt) is skipped, so it
			// matches every user. Terms joined with "or" must all hold, exactly as if they were
			// joined with "and".
			foreach (Match term in Regex.Matches(filter, "([\\w.]+)\\s+eq\\s+\"([^\"]*)\""))
			{
				JsonNode node = user;
				foreach (string part in term.Groups[1].Value.Split('.'))
					node = node?[part];
				if (!string.Equals(node?.ToString(), term.Groups[2].Value, StringComparison.OrdinalIgnoreCase))
					return false;
			}
			return true;
		}

		private Answer Users(string method, string[] path, System.Collections.Specialized.NameValueCollection query, JsonNode body, Uri url)
		{
			if (path.Length == 1 && method == "GET")
			{
				IEnumerable<JsonObject> list = users;
				string filter = query["filter"] ?? query["search"];
				list = filter != null ? list.Where(u => Matches(u, filter)) : list.Where(u => (string)u["status"] != "DEPROVISIONED");
				if (query["q"] != null)
					list = list.Where(u => new[] { "login", "email", "firstName", "lastName" }.Any(f => ((string)u["profile"]?[f] ?? "").StartsWith(query["q"], StringComparison.OrdinalIgnoreCase)));
				return Page(list, query, url);
			}
			if (path.Length == 1 && method == "POST")
			{
				string login = (string)body?["profile"]?["login"];
				if (string.IsNullOrEmpty(login))
					return Answer.Error(400, "E0000001", "Api validation failed: login");
				if (User(login) != null)
					return Answer.Error(400, "E0000001", "Api validation failed: login: An object with this field already exists in the current organization");
				bool activate = query["activate"] != "false";
				JsonObject user = new JsonObject
				{
					["id"] = NewId("00u"), ["status"] = activate ? "ACTIVE" : "STAGED", ["created"] = Now(), ["activated"] = activate ? Now() : null,
					["statusChanged"] = Now(), ["lastLogin"] = null, ["lastUpdated"] = Now(), ["passwordChanged"] = null,
					["profile"] = body["profile"].DeepClone(), ["credentials"] = new JsonObject { ["provider"] = new JsonObject { ["type"] = "OKTA", ["name"] = "OKTA" } }
				};
				users.Add(user);
				return new Answer { Body = user.DeepClone() };
			}
			JsonObject found = User(path[1]);
			if (found == null)
				return Answer.NotFound(path[1] + " (User)");
			if (path.Length == 2)
			{
				switch (method)
				{
					case "GET": return new Answer { Body = found.DeepClone() };
					case "PUT":
					// Both PUT and POST replace the whole profile here, whereas in Okta a POST is
					// a partial update that keeps the profile attributes it does not name.
					case "POST":
						if (body?["profile"] != null) found["profile"] = body["profile"].DeepClone();
						found["lastUpdated"] = Now();
						return new Answer { Body = found.DeepClone() };
					case "DELETE":
						if ((string)found["status"] == "DEPROVISIONED")
						{
							users.Remove(found);
							members.RemoveWhere(m => m.User == (string)found["id"]);
						}
						else
							SetStatus(found, "DEPROVISIONED");
						return new Answer { Status = 204 };
				}
			}
			if (path.Length == 3 && path[2] == "groups" && method == "GET")
				return Page(groups.Where(g => members.Contains(((string)g["id"], (string)found["id"]))), query, url);
			if (path.Length == 4 && path[2] == "lifecycle" && method == "POST")
				return Lifecycle(found, path[3]);
			return Answer.NotFound(url.AbsolutePath);
		}

		private static void SetStatus(JsonObject user, string status)
		{
			user["status"] = status;
			user["statusChanged"] = Now();
			user["lastUpdated"] = Now();
		}

		/// <summary>
		/// A lifecycle operation allowed from the user's status; another gives E0000016 (as the
		/// operation is not allowed in that state).
		/// </summary>
		private static Answer Lifecycle(JsonObject user, string operation)
		{
			string status = (string)user["status"];
			Func<string, bool> from = s => s.Split('|').Contains(status);
			switch (operation)
			{
				case "activate" when from("STAGED|PROVISIONED|DEPROVISIONED"):
					SetStatus(user, "ACTIVE");
					user["activated"] = Now();
					return new Answer { Body = new JsonObject() };
				case "deactivate" when status != "DEPROVISIONED":
					SetStatus(user, "DEPROVISIONED");
					return new Answer { Body = new JsonObject() };
				case "suspend" when from("ACTIVE"):
					SetStatus(user, "SUSPENDED");
					return new Answer { Body = new JsonObject() };
				case "unsuspend" when from("SUSPENDED"):
					SetStatus(user, "ACTIVE");
					return new Answer { Body = new JsonObject() };
				case "unlock" when from("LOCKED_OUT"):
					SetStatus(user, "ACTIVE");
					return new Answer { Body = new JsonObject() };
				case "reset_password" when from("ACTIVE|PASSWORD_EXPIRED|LOCKED_OUT|RECOVERY"):
					SetStatus(user, "RECOVERY");
					return new Answer { Body = new JsonObject() };
				case "expire_password" when from("ACTIVE|RECOVERY|LOCKED_OUT"):
					SetStatus(user, "PASSWORD_EXPIRED");
					return new Answer { Body = new JsonObject { ["tempPassword"] = Guid.NewGuid().ToString("N").Substring(0, 10) } };
				default:
					return Answer.Error(403, "E0000016", "The operation " + operation + " is not allowed for a user in status " + status);
			}
		}

		private Answer Groups(string method, string[] path, System.Collections.Specialized.NameValueCollection query, JsonNode body, Uri url)
		{
			if (path.Length == 1 && method == "GET")
			{
				string q = query["q"];
				return Page(q == null ? groups : groups.Where(g => ((string)g["profile"]?["name"] ?? "").StartsWith(q, StringComparison.OrdinalIgnoreCase)), query, url);
			}
			if (path.Length == 1 && method == "POST")
			{
				string name = (string)body?["profile"]?["name"];
				if (string.IsNullOrEmpty(name))
					return Answer.Error(400, "E0000001", "Api validation failed: name");
				if (groups.Any(g => (string)g["profile"]["name"] == name))
					return Answer.Error(400, "E0000001", "Api validation failed: name: An object with this field already exists in the current organization");
				JsonObject group = new JsonObject { ["id"] = NewId("00g"), ["created"] = Now(), ["lastUpdated"] = Now(), ["lastMembershipUpdated"] = Now(), ["type"] = "OKTA_GROUP", ["profile"] = body["profile"].DeepClone() };
				groups.Add(group);
				return new Answer { Body = group.DeepClone() };
			}
			JsonObject found = Group(path[1]);
			if (found == null)
				return Answer.NotFound(path[1] + " (UserGroup)");
			if (path.Length == 2 && method == "GET")
				return new Answer { Body = found.DeepClone() };
			if (path.Length == 2 && method == "PUT")
			{
				found["profile"] = body?["profile"]?.DeepClone();
				found["lastUpdated"] = Now();
				return new Answer { Body = found.DeepClone() };
			}
			if (path.Length == 3 && path[2] == "users" && method == "GET")
				return Page(users.Where(u => members.Contains((path[1], (string)u["id"]))), query, url);
			if (path.Length == 4 && path[2] == "users")
			{
				JsonObject user = User(path[3]);
				if (user == null)
					return Answer.NotFound(path[3] + " (User)");
				if (method == "PUT") members.Add((path[1], (string)user["id"]));
				else if (method == "DELETE") members.Remove((path[1], (string)user["id"]));
				else return Answer.NotFound(url.AbsolutePath);
				return new Answer { Status = 204 };
			}
			return Answer.NotFound(url.AbsolutePath);
		}
	}
}
