using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using TorveNor.ServiceLayer;
using Xunit;

namespace RalroRel.Tests
{
	/// <summary>
	/// A category of the platform's own test suite whose test class cannot be set up, run through
	/// FrameworkUnitTestService over REST as the runner view calls it.
	/// </summary>
	[Collection("Server")]
	public class FrameworkUnitTestCategoryTests
	{
		private readonly ServerFixture server;

		public FrameworkUnitTestCategoryTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// "Flow" holds PersistenceFolderTests, whose setup signs in the suite's own administrator
		/// (an account of the suite's environment, not of this installation): the results that come
		/// back report the class's failed setup as an error, with the setup's exception.
		/// </summary>
		[Fact]
		public void AFailedSetupIsReportedInTheResults()
		{
			Assert.Null(server.Failure);
			string service = Settings.GetSettings().PortalBaseUrl + "/REST/FrameworkUnitTestService/";
			using (HttpClient client = new HttpClient())
			{
				string login = client.GetStringAsync(Settings.GetSettings().PortalBaseUrl + "/REST/AccountService/LoginUser?userid=admin@vendor.example&password=admin&outputtype=JSON").Result;
				string session = JsonDocument.Parse(login).RootElement.GetProperty("LoginUserResult").GetProperty("SessionValue").GetString();

				string run = JsonSerializer.Serialize(new { sessionId = session, onlyRunNonDataChange = false, reportingDBConnection = (string)null, testRunId = 0, testEnvironmentName = "Internal Testing", categories = new[] { "Flow" }, outputtype = "JSON" });
				Assert.True(client.PostAsync(service + "RunBackEndTestsWithStatusDBForCategories", new StringContent(run, Encoding.UTF8, "application/json")).Result.IsSuccessStatusCode);
				for (DateTime until = DateTime.Now.AddMinutes(5); DateTime.Now < until; Thread.Sleep(500))
				{
					string running = client.GetStringAsync(service + "AreUnitTestsRunning?SessionId=" + session + "&outputtype=JSON").Result;
					if (!JsonDocument.Parse(running).RootElement.GetProperty("AreUnitTestsRunningResult").GetProperty("UnitTestsAreStillRunning").GetBoolean())
						break;
				}

				string results = client.GetStringAsync(service + "GetAllTestResults?SessionId=" + session + "&outputtype=JSON").Result;
				JsonElement[] all = JsonDocument.Parse(results).RootElement.GetProperty("GetAllTestResultsResult").EnumerateArray().ToArray();
				JsonElement setup = Assert.Single(all, r => r.GetProperty("ID").GetString() == "PersistenceFolderTests|NO METHOD");
				Assert.Equal("Error", setup.GetProperty("ResultName").GetString());
				Assert.Contains("admin@testmail.example", setup.GetProperty("Details").GetString());
			}
		}
	}
}
