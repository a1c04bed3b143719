using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor;
using TorveNor.ServiceLayer.Services.CodeBucket;
using TorveNor.ServiceLayer.Services.ExternalServiceReference;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.DatabaseIntegration;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer.Services.ContextData;
using Xunit;

namespace RalroRel.Tests
{
	/// <summary>
	/// Database procedures, code buckets and external service references run on the running server.
	/// </summary>
	[Collection("Server")]
	public class ExternalServiceTests
	{
		private readonly ServerFixture server;
		private readonly string baseUrl = Settings.GetSettings().PortalBaseUrl;

		public ExternalServiceTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// A PostgreSQL function of a second database, chosen in the procedure definition editor by
		/// its schema-qualified name, gets its parameters from the database, is stored, and is run
		/// as the procedure step of a flow: the row it inserts is there. A value of the wrong type
		/// takes the step's Failed path.
		/// </summary>
		[Fact]
		public void APostgreSqlFunctionRunsAsAProcedureStep()
		{
			Assert.Null(server.Failure);
			Npgsql.NpgsqlConnectionStringBuilder builder = new Npgsql.NpgsqlConnectionStringBuilder(Settings.GetSettings().DatabaseConnectString);
			builder.Database = builder.Database + "_ext";
			using (Npgsql.NpgsqlConnection connection = new Npgsql.NpgsqlConnection(new Npgsql.NpgsqlConnectionStringBuilder(Settings.GetSettings().DatabaseConnectString).ConnectionString))
			{
				connection.Open();
				using (Npgsql.NpgsqlCommand exists = new Npgsql.NpgsqlCommand("select count(*) from pg_database where datname = @name", connection))
				{
					exists.Parameters.AddWithValue("name", builder.Database);
					if ((long)exists.ExecuteScalar() == 0)
						new Npgsql.NpgsqlCommand("create database " + builder.Database, connection).ExecuteNonQuery();
				}
			}
			string suffix = Guid.NewGuid().ToString("N").Substring(0, 8);
			using (Npgsql.NpgsqlConnection connection = new Npgsql.NpgsqlConnection(builder.ConnectionString))
			{
				connection.Open();
				new Npgsql.NpgsqlCommand("create table test_log_" + suffix + " (name text, amount int); create function test_add_" + suffix + "(p_name text, p_amount int) returns void language sql as $$ insert into test_log_" + suffix + " values (p_name, p_amount) $$", connection).ExecuteNonQuery();
			}

			using (UserContextHolder.Register(new SystemUserContext()))
			{
				string databaseId = DatabaseDataService.Instance.CreateDatabaseData(new SystemUserContext(), DataBaseTypeEnum.POSTGRES, builder.ConnectionString, "test proc " + suffix, null, false, null);
				AddProcedure editor = new AddProcedure(databaseId) { NameDefinition = "test add " + suffix };
				Assert.Contains("public.test_add_" + suffix, editor.ProcedureNames);
				editor.ProcedureName = "public.test_add_" + suffix;
				Assert.Equal(new[] { "p_name", "p_amount" }, editor.Parameters.Select(p => p.Name).ToArray());
				editor.Store();

				DatabaseStoredProcedureDefinition procedure = DatabaseStoredProcedureDefinitionService.Instance.GetProcedures(new SystemUserContext(), databaseId).Single();
				ISyncStep step = (ISyncStep)ProcStepBuilder.GetProcStep(procedure.DefinitionId);
				Assert.Equal("Exec", step.Run(new StepStartData(new[] { new DataPair("p_name", "ada"), new DataPair("p_amount", 7) }, null, null)).ResultPath);
				Assert.Equal("Failed", step.Run(new StepStartData(new[] { new DataPair("p_name", "ada"), new DataPair("p_amount", "seven") }, null, null)).ResultPath);
			}
			using (Npgsql.NpgsqlConnection connection = new Npgsql.NpgsqlConnection(builder.ConnectionString))
			{
				connection.Open();
				Assert.Equal(7, (int)new Npgsql.NpgsqlCommand("select amount from test_log_" + suffix + " where name = 'ada'", connection).ExecuteScalar());
			}
		}

		/// <summary>
		/// A C# code bucket is compiled by the platform's compiler process (037) and loaded; its
		/// method, registered as a step, runs as the flow engine runs it. A bucket that does not
		/// compile is refused with the compiler's error and the loaded one stays.
		/// </summary>
		[Fact]
		public void ACodeBucketIsCompiledAndItsStepRuns()
		{
			Assert.Null(server.Failure);
			string suffix = Guid.NewGuid().ToString("N").Substring(0, 8);
			string name = "testbucket" + suffix;
			string code = "namespace TestBucket" + suffix + " { [TorveNor.Design.Flow.AutoRegisterMethodsOnClass(true, \"test\")] public static class Doubler { public static int Twice(int x) { return x * 2; } } }";
			using (UserContextHolder.Register(new SystemUserContext()))
			{
				CodeBucketService.Instance.AddOrUpdateCodeBucket(new SystemUserContext(), name, new[] { new FileData("Doubler.cs", Encoding.UTF8.GetBytes(code)) }, new AbstractAssemblyReference[0], BucketUpdateType.Override, null, false, false, true);
				try
				{
					Func<object> run = () => new InvokeMethodStep("TestBucket" + suffix + ".Doubler", "Twice", null).Run(new StepStartData(new Dictionary<string, object> { { "x", 21 } }, "flow", "step"))["Output"];
					Assert.Equal(42, run());

					Exception refused = Assert.ThrowsAny<Exception>(() => CodeBucketService.Instance.AddOrUpdateCodeBucket(new SystemUserContext(), name + "b", new[] { new FileData("Broken.cs", Encoding.UTF8.GetBytes("class Broken { int x = ; }")) }, new AbstractAssemblyReference[0], BucketUpdateType.Override, null, false, false, true));
					Assert.Contains("Broken.cs", refused.ToString());
					Assert.Equal(42, run());
				}
				finally
				{
					CodeBucketService.Instance.AddOrUpdateCodeBucket(new SystemUserContext(), name, new FileData[0], new AbstractAssemblyReference[0], BucketUpdateType.Override, null, false, false, true);
				}
			}
		}

		/// <summary>
		/// /REST/FileReferenceService/DownloadFile answers a stored file's bytes as a stream; an id
		/// that names no file answers no file. A file named in other than plain ASCII downloads under
		/// its name, and the large file handler answers a range of it.
		/// </summary>
		[Fact]
		public void AFileIsDownloadedAsAStream()
		{
			Assert.Null(server.Failure);
			byte[] contents = Encoding.UTF8.GetBytes("download " + Guid.NewGuid());
			using (HttpClient client = new HttpClient())
			{
				string login = client.GetStringAsync(baseUrl + "/REST/AccountService/LoginUser?userid=admin@vendor.example&password=admin&outputtype=JSON").Result;
				string session = JsonDocument.Parse(login).RootElement.GetProperty("LoginUserResult").GetProperty("SessionValue").GetString();
				Func<string, object, JsonElement> call = (method, body) => JsonDocument.Parse(client.PostAsync(baseUrl + "/REST/FileReferenceService/" + method + "?SessionId=" + session + "&outputtype=JSON",
					new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result).RootElement;
				string id = call("StartUpload", new { fileName = "test.bin", size = contents.Length, fileDateTime = DateTime.Now }).GetProperty("StartUploadResult").GetProperty("Id").GetString();
				call("UploadChunk", new { id, chunk = contents });
				call("FinishUpload", new { id });

				HttpResponseMessage answer = client.GetAsync(baseUrl + "/REST/FileReferenceService/DownloadFile?SessionId=" + session + "&id=" + id + "&filename=test.bin").Result;
				Assert.Equal(Encoding.UTF8.GetString(contents), answer.Content.ReadAsStringAsync().Result);
				Assert.Contains("test.bin", answer.Content.Headers.ContentDisposition.ToString());
				Assert.Equal("{\"DownloadFileResult\":null}", client.GetStringAsync(baseUrl + "/REST/FileReferenceService/DownloadFile?SessionId=" + session + "&id=" + Guid.NewGuid() + "&filename=none.bin").Result);

				// A name that is not plain ASCII: its own header, and a range from the large file handler.
				string name = "résumé test.bin";
				id = call("StartUpload", new { fileName = name, size = contents.Length, fileDateTime = DateTime.Now }).GetProperty("StartUploadResult").GetProperty("Id").GetString();
				call("UploadChunk", new { id, chunk = contents });
				call("FinishUpload", new { id });
				answer = client.GetAsync(baseUrl + "/REST/FileReferenceService/DownloadFile?SessionId=" + session + "&id=" + id + "&filename=" + Uri.EscapeDataString(name)).Result;
				Assert.Equal(Encoding.UTF8.GetString(contents), answer.Content.ReadAsStringAsync().Result);
				Assert.Equal(name, answer.Content.Headers.ContentDisposition.FileNameStar);
				HttpRequestMessage range = new HttpRequestMessage(HttpMethod.Get, baseUrl + "/Handlers/largefilehandler.ashx?fileReferenceId=" + id);
				range.Headers.Range = new System.Net.Http.Headers.RangeHeaderValue(3, null);
				answer = client.SendAsync(range).Result;
				Assert.Equal(System.Net.HttpStatusCode.PartialContent, answer.StatusCode);
				Assert.Equal(Encoding.UTF8.GetString(contents).Substring(3), answer.Content.ReadAsStringAsync().Result);
			}
		}

		/// <summary>
		/// An OData service reference to a service on loopback reads its metadata, generates and
		/// loads its client, and its "get all" step reads the entity set; a reference to an address
		/// where no service answers is refused.
		/// </summary>
		[Fact]
		public async Task AnODataServiceReferenceIsRead()
		{
			Assert.Null(server.Failure);
			string url = FreeUrl();
			string suffix = Guid.NewGuid().ToString("N").Substring(0, 8);
			await using (new ODataService.ODataServiceServer(url, new ODataService.Product { Id = 1, Name = "Lamp", Price = 12.5m }, new ODataService.Product { Id = 2, Name = "Desk", Price = 80m }))
			using (UserContextHolder.Register(new SystemUserContext()))
			{
				string folderId = FolderService.Instance.CreateRootFolder(new SystemUserContext(), null, "test odata " + suffix, null);
				ExternalODataServiceReference reference = new ExternalODataServiceReference { EntityName = "testOData" + suffix, Url = url + "odata/$metadata", EntityFolderID = folderId };
				reference.ReGenerate();

				object[] products = (object[])new GetAllODataEntitiesStep(reference.ID, "Products").Run(new StepStartData(new Dictionary<string, object>(), "flow", "step"))["Products"];
				Assert.Equal(new[] { "Lamp", "Desk" }, products.Select(p => (string)p.GetType().GetProperty("Name").GetValue(p)).ToArray());

				Assert.ThrowsAny<Exception>(() => new ExternalODataServiceReference { EntityName = "testODataNone" + suffix, Url = url + "none/$metadata", EntityFolderID = folderId }.ReGenerate());
			}
		}

		/// <summary>
		/// A web service reference generated from the WSDL of a SOAP service on loopback (the
		/// svcutil stand-in writes the client, a code bucket compiles it) is called as the web
		/// service method step at the address the step is given, where the service has moved from
		/// the WSDL's; a WSDL address where nothing answers is refused.
		/// </summary>
		[Fact]
		public async Task ASoapServiceReferenceIsGeneratedAndCalled()
		{
			Assert.Null(server.Failure);
			string moved = FreeUrl();
			string suffix = Guid.NewGuid().ToString("N").Substring(0, 8);
			await using (new SoapService.SoapServiceServer(moved))
			using (UserContextHolder.Register(new SystemUserContext()))
			{
				string url = FreeUrl();
				string folderId = FolderService.Instance.CreateRootFolder(new SystemUserContext(), null, "test soap " + suffix, null);
				ExternalWebServiceReference reference = new ExternalWebServiceReference(folderId, "testSoap" + suffix, url + "Calculator.asmx?wsdl", url + "Calculator.asmx", false, null);
				try
				{
					await using (new SoapService.SoapServiceServer(url))
						reference.ReGenerate();
					reference.Store();
					ResultData sum = new InvokeExternalWebServiceMethodStep(reference.ClientClassName, "Add", "Add", moved + "Calculator.asmx", false, null).Run(new StepStartData(new Dictionary<string, object> { { "a", 2 }, { "b", 40 } }, "flow", "step"));
					Assert.Equal(42, sum["Output"]);

					Assert.Throws<BusinessRuleException>(() => new ExternalWebServiceReference(folderId, "testSoapNone" + suffix, moved + "None.asmx?wsdl", moved + "None.asmx", false, null).ReGenerate());
				}
				finally
				{
					CodeBucketService.Instance.AddOrUpdateCodeBucket(new SystemUserContext(), "ExternalReferences.WebService.testSoap" + suffix, new FileData[0], new AbstractAssemblyReference[0], BucketUpdateType.Override, null, false, false, true);
				}
			}
		}

		private static string FreeUrl()
		{
			System.Net.Sockets.TcpListener free = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			free.Start();
			int port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			return "http://localhost:" + port + "/";
		}
	}
}
