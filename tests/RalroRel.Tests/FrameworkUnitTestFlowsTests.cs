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
	/// The category "Flows (No Leasing)" of the platform's own test suite, run through
	/// FrameworkUnitTestService over REST as the runner view calls it.
	/// </summary>
	[Collection("Server")]
	public class FrameworkUnitTestFlowsTests
	{
		private readonly ServerFixture server;

		public FrameworkUnitTestFlowsTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// PostToFlowBehaviorTests create a flow with no template, take its start and end steps, give
		/// it the post-to-flow behavior and call it through /PostDataToFlow: the four tests pass,
		/// as a flow made without a template holds a start and an end step.
		/// </summary>
		[Fact]
		public void FlowsMadeWithoutATemplateRunThroughPostToFlow()
		{
			Assert.Null(server.Failure);
			string service = Settings.GetSettings().PortalBaseUrl + "/REST/FrameworkUnitTestService/";
			using (HttpClient client = new HttpClient())
			{
				string login = client.GetStringAsync(Settings.GetSettings().PortalBaseUrl + "/REST/AccountService/LoginUser?userid=admin@vendor.example&password=admin&outputtype=JSON").Result;
				string session = JsonDocument.Parse(login).RootElement.GetProperty("LoginUserResult").GetProperty("SessionValue").GetString();

				string run = JsonSerializer.Serialize(new { sessionId = session, onlyRunNonDataChange = false, reportingDBConnection = (string)null, testRunId = 0, testEnvironmentName = "Internal Testing", categories = new[] { "Flows (No Leasing)" }, outputtype = "JSON" });
				Assert.True(client.PostAsync(service + "RunBackEndTestsWithStatusDBForCategories", new StringContent(run, Encoding.UTF8, "application/json")).Result.IsSuccessStatusCode);
				for (DateTime until = DateTime.Now.AddMinutes(5); DateTime.Now < until; Thread.Sleep(500))
				{
					string running = client.GetStringAsync(service + "AreUnitTestsRunning?SessionId=" + session + "&outputtype=JSON").Result;
					if (!JsonDocument.Parse(running).RootElement.GetProperty("AreUnitTestsRunningResult").GetProperty("UnitTestsAreStillRunning").GetBoolean())
						break;
				}

				string results = client.GetStringAsync(service + "GetAllTestResults?SessionId=" + session + "&outputtype=JSON").Result;
				JsonElement[] all = JsonDocument.Parse(results).RootElement.GetProperty("GetAllTestResultsResult").EnumerateArray().ToArray();
				foreach (string test in new[] { "TestMultiOutcomesGivesFirstRaw", "TestMultiOutcomesGivesONLYFirstRaw", "TestBasicJSON", "TestJSONwithObjectResult" })
				{
					JsonElement result = Assert.Single(all, r => r.GetProperty("ID").GetString() == "PostToFlowBehaviorTests|" + test);
					Assert.Equal("Pass", result.GetProperty("ResultName").GetString());
				}
			}
		}
	}
}
