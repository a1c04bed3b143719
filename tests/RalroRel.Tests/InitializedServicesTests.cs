using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using TorveNor.ServiceLayer;
using Xunit;

namespace RalroRel.Tests
{
	/// <summary>
	/// Services whose Initialize sets up what their jobs need, run by the boot as its other
	/// initializable classes are.
	/// </summary>
	[Collection("Server")]
	public class InitializedServicesTests
	{
		private readonly ServerFixture server;

		public InitializedServicesTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// The export's pop-up names its page as a print page notification entity, whose action opens
		/// the page (PrintExportService registers its fetcher); the notification rule editor lists
		/// the built-in notification types (NotificationService); scheduled jobs and tags are kept in
		/// their folders (ScheduledJobService, TaggingService).
		/// </summary>
		[Fact]
		public void InitializedServicesDoTheirJobs()
		{
			Assert.Null(server.Failure);
			string baseUrl = Settings.GetSettings().PortalBaseUrl + "/REST/";
			using (HttpClient client = new HttpClient())
			{
				string login = client.GetStringAsync(baseUrl + "AccountService/LoginUser?userid=admin@vendor.example&password=admin&outputtype=JSON").Result;
				string session = JsonDocument.Parse(login).RootElement.GetProperty("LoginUserResult").GetProperty("SessionValue").GetString();
				JsonElement Get(string method, string query)
				{
					string text = client.GetStringAsync(baseUrl + method + "?SessionId=" + session + "&outputtype=JSON" + query).Result;
					return JsonDocument.Parse(text).RootElement.EnumerateObject().First().Value;
				}

				string url = Settings.GetSettings().PortalBaseUrl + "/PrintHandler?id=export";
				string body = JsonSerializer.Serialize(new { sessionId = session, actionTypes = new[] { "Silverlight" }, typeName = "TorveNor.Design.Page.PrintPageNotificationEntity", entityID = url, outputtype = "JSON" });
				HttpResponseMessage response = client.PostAsync(baseUrl + "FolderService/GetActionsForAnyEntity", new StringContent(body, Encoding.UTF8, "application/json")).Result;
				string actions = response.Content.ReadAsStringAsync().Result;
				Assert.True(response.IsSuccessStatusCode, actions);
				JsonElement open = Assert.Single(JsonDocument.Parse(actions).RootElement.GetProperty("GetActionsForAnyEntityResult").EnumerateArray());
				Assert.Equal("Open Exported Page", open.GetProperty("Nm").GetString());
				Assert.Equal(url, open.GetProperty("Url").GetString());

				string[] types = Get("NotificationService/GetNotificationTypes", "").EnumerateArray().Select(t => t.GetProperty("EntityName").GetString()).ToArray();
				Assert.Contains("Task Created", types);
				Assert.Contains("Notify To Assigned", types);

				Assert.Contains(Get("FolderService/GetSubFolders", "&id=JOBS%20AND%20EVENTS%20FOLDER").EnumerateArray(), f => f.GetProperty("FolderID").GetString() == "SCHEDULED JOBS");
				Assert.Contains(Get("FolderService/GetSubFolders", "&id=COMMON%20DATA%20ELEMENTS%20FOLDER").EnumerateArray(), f => f.GetProperty("EntityName").GetString() == "Tags");
			}
		}
	}
}
