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
	/// A category of the suite's browser tests run through FrameworkUnitTestService over REST, as the
	/// runner view calls it for UI tests.
	/// </summary>
	[Collection("Server")]
	public class SuiteBrowserTestRunTests
	{
		private readonly ServerFixture server;

		public SuiteBrowserTestRunTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// "Design Pattern" holds DesignPatternWebTest, a browser test whose set-up needs a browser
		/// driver, which is not installed here: the results report its failed set-up as an error.
		/// </summary>
		[Fact]
		public void ABrowserTestsFailedSetupIsReportedInTheResults()
		{
			Assert.Null(server.Failure);
			string service = Settings.GetSettings().PortalBaseUrl + "/REST/FrameworkUnitTestService/";
			using (HttpClient client = new HttpClient())
			{
				string login = client.GetStringAsync(Settings.GetSettings().PortalBaseUrl + "/REST/AccountService/LoginUser?userid=admin@vendor.example&password=admin&outputtype=JSON").Result;
				string session = JsonDocument.Parse(login).RootElement.GetProperty("LoginUserResult").GetProperty("SessionValue").GetString();

				string run = JsonSerializer.Serialize(new { sessionId = session, onlyRunNonDataChange = false, reportingDBConnection = (string)null, testRunId = 0, testEnvironmentName = "Internal Testing", categories = new[] { "Design Pattern" }, outputtype = "JSON" });
				Assert.True(client.PostAsync(service + "RunUITestsWithStatusDBForCategories", new StringContent(run, Encoding.UTF8, "application/json")).Result.IsSuccessStatusCode);
				for (DateTime until = DateTime.Now.AddMinutes(5); DateTime.Now < until; Thread.Sleep(500))
				{
					string running = client.GetStringAsync(service + "AreUnitTestsRunning?SessionId=" + session + "&outputtype=JSON").Result;
					if (!JsonDocument.Parse(running).RootElement.GetProperty("AreUnitTestsRunningResult").GetProperty("UnitTestsAreStillRunning").GetBoolean())
						break;
				}

				string results = client.GetStringAsync(service + "GetAllTestResults?SessionId=" + session + "&outputtype=JSON").Result;
				JsonElement[] all = JsonDocument.Parse(results).RootElement.GetProperty("GetAllTestResultsResult").EnumerateArray().ToArray();
				JsonElement setup = Assert.Single(all, r => r.GetProperty("ID").GetString() == "DesignPatternWebTest|NO METHOD");
				Assert.Equal("Error", setup.GetProperty("ResultName").GetString());
				Assert.Contains("Selenium is not configured", setup.GetProperty("Details").GetString());
			}
		}
	}
}
