/*
 * Drives the rule table service over HTTP as the designer does: it logs in, creates a table, opens
 * an edit session, lists its one column, tries to delete an unknown column, saves and reads the
 * stored columns. Call returns the raw response so refusals can be checked, while Result asserts
 * success and unwraps the answer; both send the login session. The created table is deleted in
 * finally, so a failed assertion leaves nothing behind.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using TorveNor.ServiceLayer;
using Xunit;

namespace RalroRel.Tests
{
	/// <summary>
	/// A rule table edited through /REST/RuleTableService as the designer calls it.
	/// </summary>
	[Collection("Server")]
	public class RuleTableServiceTests
	{
		private readonly ServerFixture server;

		public RuleTableServiceTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// A new rule table has one column, listed in its edit session and, once saved, read from the stored table;
		/// deleting a column that is not there is refused.
		/// </summary>
		[Fact]
		public void ARuleTableIsCreatedAndItsColumnsRead()
		{
			Assert.Null(server.Failure);
			string service = Settings.GetSettings().PortalBaseUrl + "/REST/RuleTableService/";
			using (HttpClient client = new HttpClient())
			{
				string login = client.GetStringAsync(Settings.GetSettings().PortalBaseUrl + "/REST/AccountService/LoginUser?userid=admin@vendor.example&password=admin&outputtype=JSON").Result;
				string session = JsonDocument.Parse(login).RootElement.GetProperty("LoginUserResult").GetProperty("SessionValue").GetString();
				HttpResponseMessage Call(string method, object args)
				{
					// Flat arguments such as { editSessionId = "e" } become
					// {"editSessionId":"e","sessionId":"…","outputtype":"JSON"}: the closing brace
					// is trimmed and the session fields are appended.
					string body = JsonSerializer.Serialize(args).TrimEnd('}') + ",\"sessionId\":\"" + session + "\",\"outputtype\":\"JSON\"}";
					return client.PostAsync(service + method, new StringContent(body, Encoding.UTF8, "application/json")).Result;
				}
				JsonElement Result(string method, object args)
				{
					HttpResponseMessage response = Call(method, args);
					string text = response.Content.ReadAsStringAsync().Result;
					Assert.True(response.IsSuccessStatusCode, method + ": " + text);
					// The value sits in a property named after the method, such as CreateResult
					// for Create.
					return JsonDocument.Parse(text).RootElement.GetProperty(method + "Result");
				}

				string ruleId = Result("Create", new { folderId = "COMPONENTS FOLDER", name = "Rule Table " + Guid.NewGuid() }).GetString();
				try
				{
					string editSessionId = Result("StartEditSession", new { dmnRuleId = ruleId }).GetProperty("RuleSessionId").GetString();
					string first = Assert.Single(Result("GetHeadersForSession", new { editSessionId }).EnumerateArray()).GetProperty("Id").GetString();

					// A random GUID names no column, so the service answers with a server error
					// whose text is checked.
					HttpResponseMessage refused = Call("DeleteHeader", new { editSessionId, headerId = Guid.NewGuid().ToString() });
					Assert.Equal(HttpStatusCode.InternalServerError, refused.StatusCode);
					Assert.Contains("Header not found", refused.Content.ReadAsStringAsync().Result);

					HttpResponseMessage saved = Call("SaveRule", new { editSessionId });
					Assert.True(saved.IsSuccessStatusCode, saved.Content.ReadAsStringAsync().Result);
					// The stored table must hold the same single column the edit session listed.
					Assert.Equal(first, Assert.Single(Result("GetHeaders", new { dmnRuleId = ruleId }).EnumerateArray()).GetProperty("Id").GetString());
				}
				finally
				{
					Call("Delete", new { ruleId });
				}
			}
		}
	}
}
