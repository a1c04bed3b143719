using System;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using TorveNor.Data.Messaging;
using TorveNor.Data.ORMapper;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow;
using TorveNor.Design.Text;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.ExternalServiceReference.RESTService;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Portal;
using Xunit;

namespace RalroRel.Tests
{
	/// <summary>
	/// The platform's services called on the running server as a client calls them: the service help
	/// document, files, server and portal settings, hub events, text merges, message queues, themes and
	/// style documents, database definitions and REST service references.
	/// </summary>
	[Collection("Server")]
	public class PlatformServiceCallTests
	{
		private readonly ServerFixture server;
		private readonly string baseUrl = Settings.GetSettings().PortalBaseUrl;

		public PlatformServiceCallTests(ServerFixture server)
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
				JsonElement reference = Call(client, session, "FileReferenceService/StartUpload", new { fileName = "upload.txt", size = contents.Length, fileDateTime = DateTime.Now });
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

				string email = "default-" + Guid.NewGuid().ToString("N") + "@vendor.example";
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
				string parent = Call(client, session, "FolderService/CreateRootFolder", new { name = "events " + Guid.NewGuid() }).GetString();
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
				string elementId = ConfigurationStorageService.Instance.CreateTextMerge(new SystemUserContext(), "COMPONENTS FOLDER", "merge " + Guid.NewGuid());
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

		/// <summary>
		/// A local queue stored as its configuration is found by the messaging service once the
		/// stored configurations are synced (the configurations' entity cache follows the store); a
		/// message added to it is handed to the pickup handler added after it.
		/// </summary>
		[Fact]
		public void AMessageAddedToAStoredQueueIsHandled()
		{
			Assert.Null(server.Failure);
			string name = "storedqueue" + Guid.NewGuid().ToString("N");
			using (UserContextHolder.Register(new SystemUserContext()))
			{
				new ORM<LocalMessageQueueConfiguration>().Store(new LocalMessageQueueConfiguration { EntityName = name, StorageType = TorveNor.Data.Messaging.StorageType.ImmediateStored });
				MessageServerEndpoint.SyncQueues();
				IMessageQueue queue = MessagingService.GetQueueByName(name);
				Assert.NotNull(queue);

				new MessagingService().AddMessage(new SystemUserContext(), name, "m1", Encoding.UTF8.GetBytes("hello queue"));
				RecordingHandler handler = new RecordingHandler();
				queue.AddPickupHandler(handler);
				Assert.Equal("hello queue", Encoding.UTF8.GetString(handler.Received.Payload));
			}
		}

		/// <summary>
		/// Messages popped from an in-memory and from a file-stored local queue come once each, in
		/// the order they were added; a lock takes one message, so the next handler gets the next.
		/// </summary>
		[Theory]
		[InlineData(TorveNor.Data.Messaging.StorageType.InMemory)]
		[InlineData(TorveNor.Data.Messaging.StorageType.Local)]
		public void MessagesArePoppedOnceEachInOrder(TorveNor.Data.Messaging.StorageType storage)
		{
			Assert.Null(server.Failure);
			string name = "orderqueue" + Guid.NewGuid().ToString("N");
			using (UserContextHolder.Register(new SystemUserContext()))
			{
				new ORM<LocalMessageQueueConfiguration>().Store(new LocalMessageQueueConfiguration { EntityName = name, StorageType = storage });
				MessageServerEndpoint.SyncQueues();
				MessagingService messaging = new MessagingService();
				foreach (string id in new[] { "m1", "m2", "m3" })
					messaging.AddMessage(new SystemUserContext(), name, id, Encoding.UTF8.GetBytes(id));
				Func<string, MessageFetchType, string> fetch = (handler, type) => messaging.GetMessage(new SystemUserContext(), name, handler, type, false) is MessageQueueMessage m ? Encoding.UTF8.GetString(m.Payload) : null;
				Assert.Equal("m1", fetch("h1", MessageFetchType.LockMessage));
				Assert.Equal("m2", fetch("h2", MessageFetchType.PopMessage));
				Assert.Equal("m3", fetch("h2", MessageFetchType.PopMessage));
				Assert.Null(fetch("h2", MessageFetchType.PopMessage));
			}
		}

		private class RecordingHandler : IMessagePickupHandler
		{
			public MessageQueueMessage Received;
			public string Id => "recording handler";
			public MessageFetchType FetchType => MessageFetchType.PopMessage;
			public void HandleMessage(IMessageQueue messageQueue, MessageQueueMessage message)
			{
				Received = message;
			}
		}

		/// <summary>
		/// The portal theme saved through ThemeService writes its custom less file and compiles the
		/// style folder's less sheets through lessc (one made here uses the saved variable); a less style document added through CssService is stored,
		/// compiled into its style sheet, and on an update the old contents stay as a version.
		/// </summary>
		[Fact]
		public void AThemeAndAStyleDocumentAreSavedAndCompiled()
		{
			Assert.Null(server.Failure);
			using (HttpClient client = new HttpClient())
			{
				string session = Login(client);
				string less = System.IO.Path.Combine(TorveNor.ServiceLayer.Services.Theme.ThemeService.StyleFileDirectory, "less");
				string sheet = "sample" + Guid.NewGuid().ToString("N");
				System.IO.File.WriteAllText(System.IO.Path.Combine(less, sheet + ".less"), "@import \"themes/theme.portal-custom.less\"; .sample { color: @sample-accent; }");
				try
				{
					Call(client, session, "ThemeService/SetUserPortalTheme", new { variables = new[] { new { FullName = "@sample-accent", Value = "#123456" } } });
					Assert.Contains("@sample-accent: #123456;", System.IO.File.ReadAllText(System.IO.Path.Combine(less, "themes", "theme.portal-custom.less")));
					Assert.Contains(".sample{color:#123456}", System.IO.File.ReadAllText(System.IO.Path.Combine(less, "..", sheet + ".css")));
				}
				finally
				{
					System.IO.File.Delete(System.IO.Path.Combine(less, sheet + ".less"));
				}

				string name = "sample" + Guid.NewGuid().ToString("N");
				var file = new { FileName = name + ".less", Contents = Encoding.UTF8.GetBytes("@c: #123456; .sample { .x { color: @c; } }") };
				string id = Call(client, session, "CssService/AddCssDocument", new { folderId = "CSS FOLDER", fileData = new { Title = name, File = file } }).GetString();
				Assert.Contains(".sample .x { color: rgba(18, 52, 86, 1)", Call(client, session, "CssService/GetCssByDocumentIds", new { documentIds = new[] { id } }).GetString());

				Call(client, session, "CssService/UpdateCssDocument", new { documentId = id, fileData = new { FileName = name + ".less", Contents = Encoding.UTF8.GetBytes("@c: #654321; .sample { color: @c; }") } });
				Assert.Contains(".sample { color: rgba(101, 67, 33, 1)", Call(client, session, "CssService/GetCssByDocumentIds", new { documentIds = new[] { id } }).GetString());
				using (UserContextHolder.Register(new SystemUserContext()))
				{
					Document version = Assert.Single(DocumentService.Instance.GetArchivedDocumentData(new SystemUserContext(), id));
					Assert.Contains("@c: #123456", Encoding.UTF8.GetString(version.Data.GetFileData().Contents));
				}
			}
		}

		/// <summary>
		/// A database definition pointing at a second PostgreSQL database on this machine: its
		/// tables and columns are read, a row is inserted and read back by a query with a parameter
		/// through QueryDefinitionService.
		/// </summary>
		[Fact]
		public void ADatabaseDefinitionReadsTablesInsertsAndQueries()
		{
			Assert.Null(server.Failure);
			Npgsql.NpgsqlConnectionStringBuilder builder = new Npgsql.NpgsqlConnectionStringBuilder(Settings.GetSettings().DatabaseConnectString);
			string database = builder.Database + "_ext";
			using (Npgsql.NpgsqlConnection connection = new Npgsql.NpgsqlConnection(builder.ConnectionString))
			{
				connection.Open();
				using (Npgsql.NpgsqlCommand exists = new Npgsql.NpgsqlCommand("select count(*) from pg_database where datname = @name", connection))
				{
					exists.Parameters.AddWithValue("name", database);
					if ((long)exists.ExecuteScalar() == 0)
					{
						new Npgsql.NpgsqlCommand("create database " + database, connection).ExecuteNonQuery();
					}
				}
			}
			builder.Database = database;
			string table = "items_" + Guid.NewGuid().ToString("N").Substring(0, 8);
			using (Npgsql.NpgsqlConnection connection = new Npgsql.NpgsqlConnection(builder.ConnectionString))
			{
				connection.Open();
				new Npgsql.NpgsqlCommand("create table " + table + " (id serial primary key, name text not null, amount int)", connection).ExecuteNonQuery();
			}

			using (UserContextHolder.Register(new SystemUserContext()))
			{
				string databaseId = DatabaseDataService.Instance.CreateDatabaseData(new SystemUserContext(), DataBaseTypeEnum.POSTGRES, builder.ConnectionString, "database " + table, null, false, null);
				string connectionString = DatabaseDataService.Instance.GetDataBaseData(new SystemUserContext(), databaseId).ConnectionString;
				Assert.Contains(DatabaseDriversHelper.GetAllTableInfo(DataBaseTypeEnum.POSTGRES, connectionString, null, databaseId), t => t.TableName == table);
				Assert.Contains(DatabaseDriversHelper.GetAllTableColumns(DataBaseTypeEnum.POSTGRES, connectionString, table, "public", null, databaseId), c => c.Name == "amount");

				using (HttpClient client = new HttpClient())
				{
					string session = Login(client);
					Assert.Equal(1, Call(client, session, "QueryDefinitionService/RunQuerySync", new { type = "POSTGRES", connectionString, query = "insert into " + table + " (name, amount) values (@name, 5)", parameters = new[] { new { Name = "name", OutputValue = "ada" } }, databaseFolderId = databaseId }).GetInt64());
					JsonElement preview = Call(client, session, "QueryDefinitionService/RunQueryForResultsSync", new { type = "POSTGRES", connectionString, query = "select amount from " + table + " where name = @name", parameters = new[] { new { Name = "name", OutputValue = "ada" } }, databaseFolderId = databaseId });
					Assert.Equal(5, preview.GetProperty("Rows")[0].GetProperty("Data")[0].GetProperty("OutputValue").GetInt32());
				}
			}
		}

		/// <summary>
		/// A REST service reference whose base is the server's own /REST layer: its method, with
		/// variables in the URL, is run as the flow engine runs the REST method step and answers with
		/// the login's result; a wrong password takes the step's error path.
		/// </summary>
		[Fact]
		public void ARestServiceReferenceIsCalledAsAStep()
		{
			Assert.Null(server.Failure);
			using (UserContextHolder.Register(new SystemUserContext()))
			{
				string folderId = FolderService.Instance.CreateRootFolder(new SystemUserContext(), null, "rest " + Guid.NewGuid(), typeof(RESTServiceFolderBehavior).FullName);
				ORM<Folder> folders = new ORM<Folder>();
				Folder folder = folders.Fetch(folderId);
				folder.ExtensionData = new RESTService { RestServiceUrl = baseUrl + "/REST" };
				folders.Store(folder);
				RESTMethod method = new RESTMethod { EntityName = "Login", EntityFolderID = folderId, UrlSegment = "AccountService/LoginUser?userid={User}&password={Password}&outputtype=JSON", Method = RestInputMethod2.Get, OutputType = RestOutputType2.RawValue };
				new ORM<RESTMethod>().Store(method);

				RestServiceMethodStep step = new RestServiceMethodStep(method.RestMethodId);
				ResultData result = step.Run(new StepStartData(new[] { new DataPair("User", "admin@vendor.example"), new DataPair("Password", "admin") }, null, null));
				Assert.Equal("Done", result.ResultPath);
				Assert.Contains("SessionValue", result["Result"] as string);
				Assert.Equal("Error", step.Run(new StepStartData(new[] { new DataPair("User", "admin@vendor.example"), new DataPair("Password", "wrong") }, null, null)).ResultPath);
			}
		}
	}
}
