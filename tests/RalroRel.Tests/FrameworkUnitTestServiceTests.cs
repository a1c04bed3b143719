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
	/// The platform's own test suite (013_JaltaTec), loaded by the boot from the core module's
	/// services folder, run through FrameworkUnitTestService as the runner view calls it over REST.
	/// </summary>
	[Collection("Server")]
	public class FrameworkUnitTestServiceTests
	{
		private readonly ServerFixture server;

		public FrameworkUnitTestServiceTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// The service lists the suite's categories and runs the back-end tests of "Flow Steps": the
		/// results that come back hold the XSLT, cache step, XML serialize and mail response tests, passed.
		/// </summary>
		[Fact]
		public void TheServiceRunsABackEndCategoryOfTheSuite()
		{
			Assert.Null(server.Failure);
			string service = Settings.GetSettings().PortalBaseUrl + "/REST/FrameworkUnitTestService/";
			using (HttpClient client = new HttpClient())
			{
				string login = client.GetStringAsync(Settings.GetSettings().PortalBaseUrl + "/REST/AccountService/LoginUser?userid=admin@vendor.example&password=admin&outputtype=JSON").Result;
				string session = JsonDocument.Parse(login).RootElement.GetProperty("LoginUserResult").GetProperty("SessionValue").GetString();

				string categories = client.GetStringAsync(service + "GetUnitTestCategories?SessionId=" + session + "&outputtype=JSON").Result;
				Assert.Contains(JsonDocument.Parse(categories).RootElement.GetProperty("GetUnitTestCategoriesResult").EnumerateArray(), c => c.GetString() == "Flow Steps");

				string run = JsonSerializer.Serialize(new { sessionId = session, onlyRunNonDataChange = false, reportingDBConnection = (string)null, testRunId = 0, testEnvironmentName = "Internal Testing", categories = new[] { "Flow Steps" }, outputtype = "JSON" });
				Assert.True(client.PostAsync(service + "RunBackEndTestsWithStatusDBForCategories", new StringContent(run, Encoding.UTF8, "application/json")).Result.IsSuccessStatusCode);
				for (DateTime until = DateTime.Now.AddMinutes(5); DateTime.Now < until; Thread.Sleep(500))
				{
					string running = client.GetStringAsync(service + "AreUnitTestsRunning?SessionId=" + session + "&outputtype=JSON").Result;
					if (!JsonDocument.Parse(running).RootElement.GetProperty("AreUnitTestsRunningResult").GetProperty("UnitTestsAreStillRunning").GetBoolean())
						break;
				}

				string results = client.GetStringAsync(service + "GetAllTestResults?SessionId=" + session + "&outputtype=JSON").Result;
				JsonElement[] all = JsonDocument.Parse(results).RootElement.GetProperty("GetAllTestResultsResult").EnumerateArray().ToArray();
				foreach (string test in new[] { "XsltTransformStepTests|TestNormalOperation", "XsltTransformStepTests|TestInvalidXslt", "CacheStepTests|TestFlowListCacheStepsClearByKey", "XmlSerializerStepTests|TestFormattingOptionsForXMLSerialize", "EmailResponseUtilityTest|EmailResponseGetInlineCommentSectionTest", "EmailResponseUtilityTest|EmailResponseGetMailToRespondToTaskLinkTest" })
				{
					JsonElement result = Assert.Single(all, r => r.GetProperty("ID").GetString() == test);
					Assert.Equal("Pass", result.GetProperty("ResultName").GetString());
				}
			}
		}
	}
}
