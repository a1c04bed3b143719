/*
 * Runs a saved flow over HTTP through the REST paths the portal serves, by flow id and by service
 * URL. The flow takes one string input "Text", and its end step "Done" returns it as "Result", so
 * every answer must echo the text sent. The flow is stored directly as an element registration
 * with a service URL. The test logs in as the administrator to get a session id, and the
 * registration is deleted afterwards.
 */
using System.Net.Http;
using System.Text.Json;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Xunit;

namespace RalroRel.Tests
{
	[Collection("Server")]
	public class RestApiPathTests
	{
		private readonly ServerFixture server;

		public RestApiPathTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// A saved flow whose end step "Done" hands on its input "Text", with a service URL, run
		/// through the path forms of its integration URL that the portal shows: "restapi/Flow/{id}"
		/// and "restapi/{service url}" (its input in the query, or as the path's last segment) all answer
		/// {"Done":{"Result":...}}.
		/// </summary>
		[Fact]
		public void TheRestApiPathsRunTheFlowByIdAndByServiceUrl()
		{
			Assert.Null(server.Failure);
			Flow flow = new Flow("Rest Api Path Echo Text");
			// The id is set up front because both the element and the service URL are built from
			// it.
			flow.Id = SequentialGuid.NewGuid().ToString();
			flow.InputData = new[] { new DataDescription(typeof(string), "Text") };
			FlowStep start = flow.AddStep(new FlowStep(new StartStep()));
			FlowStep end = flow.AddStep(new FlowStep(new EndStep("Done")));
			(end.WrappedStep as EndStep).InputDataDefinitions = new EndStepDataDescription[] { new EndStepDataDescription { Name = "Result", Type = new QuameVex(typeof(string)), FlowDataName = "Text" } };
			flow.AddStepConnection(start, "done", 0, end, 0);

			DynamicORM orm = new DynamicORM();
			ElementRegistration registration;
			// Putting the flow id in the service URL keeps it unique for each run on the shared
			// server.
			string serviceUrl = "rest-api-path-test/" + flow.Id + "/echo";
			using (UserContextHolder.Register(new SystemUserContext()))
			{
				string elementId = ConfigurationStorageService.Instance.CreateFlowWithId(new SystemUserContext(), flow.Id, "COMPONENTS FOLDER", flow.Name);
				registration = (ElementRegistration)orm.Fetch(typeof(ElementRegistration), elementId);
				registration.SetData(ObjectGraphSerializer.Serialize(flow));
				registration.ServiceUrl = serviceUrl;
				orm.Store(registration);
			}
			try
			{
				string baseUrl = Settings.GetSettings().PortalBaseUrl;
				using (HttpClient client = new HttpClient())
				{
					// Each call blocks on .Result; the login answer carries the session value that
					// every request below passes as sessionid.
					string login = client.GetStringAsync(baseUrl + "/REST/AccountService/LoginUser?userid=admin@vendor.example&password=admin&outputtype=JSON").Result;
					string session = JsonDocument.Parse(login).RootElement.GetProperty("LoginUserResult").GetProperty("SessionValue").GetString();

					// %20 decodes to a space, so the flow sees "by id"; outputtype=JSON asks for
					// the JSON answer that the parse needs.
					string byId = client.GetStringAsync(baseUrl + "/restapi/Flow/" + flow.Id + "?sessionid=" + session + "&outputtype=JSON&Text=by%20id").Result;
					Assert.Equal("by id", JsonDocument.Parse(byId).RootElement.GetProperty("Done").GetProperty("Result").GetString());
					// No outputtype here: the service URL path must answer in JSON without it.
					string byUrl = client.GetStringAsync(baseUrl + "/restapi/" + serviceUrl + "?sessionid=" + session + "&Text=by%20url").Result;
					Assert.Equal("by url", JsonDocument.Parse(byUrl).RootElement.GetProperty("Done").GetProperty("Result").GetString());
					// No Text query parameter is sent; the input comes from the path's last
					// segment, and "in%20path" arrives as "in path".
					string inPath = client.GetStringAsync(baseUrl + "/restapi/" + serviceUrl + "/in%20path?sessionid=" + session).Result;
					Assert.Equal("in path", JsonDocument.Parse(inPath).RootElement.GetProperty("Done").GetProperty("Result").GetString());
				}
			}
			finally
			{
				// Deletion runs even if a request failed, under a system context as the save was.
				using (UserContextHolder.Register(new SystemUserContext()))
					orm.Delete(registration);
			}
		}
	}
}
