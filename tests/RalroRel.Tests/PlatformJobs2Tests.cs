using System;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Text;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Portal;
using Xunit;

namespace RalroRel.Tests
{
	/// <summary>
	/// Platform jobs run on the running server as a client calls them: the service help document,
	/// files, server and portal settings.
	/// </summary>
	[Collection("Server")]
	public class PlatformJobs2Tests
	{
		private readonly ServerFixture server;
		private readonly string baseUrl = Settings.GetSettings().PortalBaseUrl;

		public PlatformJobs2Tests(ServerFixture server)
		{
			this.server = server;
		}

		private string Login(HttpClient client)
		{
			string login = client.GetStringAsync(baseUrl + "/REST/AccountService/LoginUser?userid=admin@vendor.example&password=admin&outputtype=JSON").Result;
			return JsonDocument.Parse(login).RootElement.GetProperty("LoginUserResult").GetProperty("SessionValue").GetString();
		}

		private JsonElement Call(HttpClient client, string session, string serviceMethod, object body)
		{
			string url = baseUrl + "/REST/" + serviceMethod + "?SessionId=" + session + "&outputtype=JSON";
			HttpResponseMessage answer = client.PostAsync(url, new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json")).Result;
			string text = answer.Content.ReadAsStringAsync().Result;
			Assert.True(answer.IsSuccessStatusCode, text);
			return JsonDocument.Parse(text).RootElement.GetProperty(serviceMethod.Substring(serviceMethod.IndexOf('/') + 1) + "Result");
		}

		/// <summary>
		/// /apidoc lists the registered services and an operation's parameters.
		/// </summary>
		[Fact]
		public void TheApiDocumentListsAnOperationsParameters()
		{
			Assert.Null(server.Failure);
			using (HttpClient client = new HttpClient())
			{
				JsonElement paths = JsonDocument.Parse(client.GetStringAsync(baseUrl + "/apidoc").Result).RootElement.GetProperty("paths");
				JsonElement properties = paths.GetProperty("/REST/FileReferenceService/StartUpload").GetProperty("post").GetProperty("requestBody")
					.GetProperty("content").GetProperty("application/json").GetProperty("schema").GetProperty("properties");
				Assert.Equal("integer", properties.GetProperty("size").GetProperty("type").GetString());
				Assert.True(properties.TryGetProperty("fileName", out _));
				Assert.True(paths.TryGetProperty("/REST/FolderService/GetSubFolders", out _));
			}
		}

		/// <summary>
		/// A file uploaded in a chunk through FileReferenceService is read back identical.
		/// </summary>
		[Fact]
		public void AnUploadedFileIsReadBackIdentical()
		{
			Assert.Null(server.Failure);
			byte[] contents = Encoding.UTF8.GetBytes("file " + Guid.NewGuid());
			using (HttpClient client = new HttpClient())
			{
				string session = Login(client);
				JsonElement reference = Call(client, session, "FileReferenceService/StartUpload", new { fileName = "i27.txt", size = contents.Length, fileDateTime = DateTime.Now });
				string id = reference.GetProperty("Id").GetString();
				Call(client, session, "FileReferenceService/UploadChunk", new { id, chunk = contents });
				Call(client, session, "FileReferenceService/FinishUpload", new { id });
				JsonElement data = Call(client, session, "FileReferenceService/GetData", new { fileReference = reference, offset = 0, chunkSize = contents.Length });
				Assert.Equal(contents, data.GetProperty("Contents").GetBytesFromBase64());
			}
		}

		/// <summary>
		/// The server is listed with its group, the server settings are read, and a portal setting
		/// saved through PortalSettings is what the platform reads.
		/// </summary>
		[Fact]
		public void TheServerIsListedAndPortalSettingsAreSaved()
		{
			Assert.Null(server.Failure);
			using (HttpClient client = new HttpClient())
			{
				string session = Login(client);
				JsonElement current = Call(client, session, "ServersService/GetServerByName", new { serverName = Settings.GetSettings().ServerName });
				Assert.Equal("DEFAULT SERVER GROUP", current.GetProperty("EntityFolderID").GetString());
				JsonElement settings = Call(client, session, "PortalSettings/GetDecisionsSettingInfo", new { });
				Assert.Equal("POSTGRES", settings.GetProperty("DatabaseType").GetString());

				string email = "i27-" + Guid.NewGuid().ToString("N") + "@vendor.example";
				Call(client, session, "PortalSettings/SetDefaultEmailAddress", new { emailAddress = email });
				Assert.Equal(email, PortalSettingsService.GetInternalPortalSettings().DefaultEmailAddress);
			}
		}

		/// <summary>
		/// A client of the SignalR hub /events (long polling, JSON protocol) that registers for a
		/// folder's event receives the folder changed message when a subfolder is created in it.
		/// </summary>
		[Fact]
		public void AHubClientReceivesTheEventOfAFolderCreated()
		{
			Assert.Null(server.Failure);
			using (HttpClient client = new HttpClient())
			{
				string session = Login(client);
				string parent = Call(client, session, "FolderService/CreateRootFolder", new { name = "i27 events " + Guid.NewGuid() }).GetString();
				string query = "clientEventSessionId=" + Guid.NewGuid() + "&SessionId=" + session;
				string negotiate = client.PostAsync(baseUrl + "/events/negotiate?negotiateVersion=1&" + query, null).Result.Content.ReadAsStringAsync().Result;
				string events = baseUrl + "/events?id=" + JsonDocument.Parse(negotiate).RootElement.GetProperty("connectionToken").GetString() + "&" + query;
				Func<string, string> send = message => client.PostAsync(events, new StringContent(message + "\u001e")).Result.Content.ReadAsStringAsync().Result;
				client.GetStringAsync(events).Wait();
				send("{\"protocol\":\"json\",\"version\":1}");
				Assert.Equal("{}\u001e", client.GetStringAsync(events).Result);
				send("{\"type\":1,\"invocationId\":\"1\",\"target\":\"RegisterEvent\",\"arguments\":[\"" + parent + "\"]}");
				Assert.Contains("\"result\"", client.GetStringAsync(events).Result);

				Call(client, session, "FolderService/CreateSubFolder", new { name = "child", parentFolderId = parent });
				string received = client.GetStringAsync(events).Result;
				Assert.Contains("\"publishEvents\"", received);
				Assert.Contains("FolderChangedMessage", received);
				Assert.Contains(parent, received);
			}
		}

		/// <summary>
		/// A text merge template stored as an element is merged with data through TextMergeService
		/// into text, HTML, PDF and Word; the loaded merge is cached, and saving a changed template
		/// drops it from the cache, so the next merge uses the new text.
		/// </summary>
		[Fact]
		public void ATextMergeIsMergedIntoEachOutputAndItsCacheFollowsAChange()
		{
			Assert.Null(server.Failure);
			DynamicORM orm = new DynamicORM();
			ElementRegistration registration;
			using (UserContextHolder.Register(new SystemUserContext()))
			{
				string elementId = ConfigurationStorageService.Instance.CreateTextMerge(new SystemUserContext(), "COMPONENTS FOLDER", "i27 merge " + Guid.NewGuid());
				registration = (ElementRegistration)orm.Fetch(typeof(ElementRegistration), elementId);
				registration.SetData(ObjectGraphSerializer.Serialize(new TextMerge { Text = "<div>Dear <input name=\"Name\"/>, welcome.</div>" }));
				orm.Store(registration);
			}
			try
			{
				using (HttpClient client = new HttpClient())
				{
					string session = Login(client);
					var body = new { textMergeId = registration.ComponentRegistrationId, inputs = new[] { new { Name = "Name", OutputValue = "Ada" } } };
					Assert.Contains("Dear Ada, welcome.", Call(client, session, "TextMergeService/DoTextMerge", body).GetString());
					Assert.Contains("Ada</span>", Call(client, session, "TextMergeService/DoHTMLMerge", body).GetString());
					Assert.Equal("%PDF", Encoding.ASCII.GetString(Call(client, session, "TextMergeService/DoPDFMerge", body).GetBytesFromBase64(), 0, 4));
					Assert.Equal("PK", Encoding.ASCII.GetString(Call(client, session, "TextMergeService/DoDOCMerge", body).GetBytesFromBase64(), 0, 2));

					Assert.NotNull(TorveNor.Data.Caching.LocalCaches.TextMergeCache.Get(registration.ComponentRegistrationId));
					using (UserContextHolder.Register(new SystemUserContext()))
					{
						registration.SetData(ObjectGraphSerializer.Serialize(new TextMerge { Text = "<div>Goodbye <input name=\"Name\"/>.</div>" }));
						orm.Store(registration);
					}
					Assert.Null(TorveNor.Data.Caching.LocalCaches.TextMergeCache.Get(registration.ComponentRegistrationId));
					Assert.Contains("Goodbye Ada.", Call(client, session, "TextMergeService/DoTextMerge", body).GetString());
				}
			}
			finally
			{
				using (UserContextHolder.Register(new SystemUserContext()))
				{
					orm.Delete(registration);
				}
			}
		}
	}
}
