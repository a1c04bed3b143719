/*
 * Stores a flow that hands its string input Text to the end step's Result and gives it a URL
 * alias. It then calls the portal's API action twice, once by alias and once by folder path plus
 * flow name. Setup runs under a system context, and the calls use a session from the REST login.
 * The finally block removes the alias and the stored registration.
 */
using System.Net.Http;
using System.Text.Json;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Aliases;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Xunit;

namespace RalroRel.Tests
{
	[Collection("Server")]
	public class FlowApiAliasTests
	{
		private readonly ServerFixture server;

		public FlowApiAliasTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// A flow handing its input "Text" to its end step, saved with a URL alias, runs through the
		/// portal's integration URLs "?FlowAlias={alias}&amp;Action=api" and
		/// "?FlowPath={folder full path}/{name}&amp;Action=api" and answers {"Done":{"Result":...}}.
		/// </summary>
		[Fact]
		public void TheAliasAndPathUrlsRunTheFlow()
		{
			Assert.Null(server.Failure);
			Flow flow = new Flow("Flow Api Alias " + SequentialGuid.NewGuid());
			flow.Id = SequentialGuid.NewGuid().ToString();
			// Text is the flow input that both calls below supply in the query string.
			flow.InputData = new[] { new DataDescription(typeof(string), "Text") };
			FlowStep start = flow.AddStep(new FlowStep(new StartStep()));
			FlowStep end = flow.AddStep(new FlowStep(new EndStep("Done")));
			(end.WrappedStep as EndStep).InputDataDefinitions = new EndStepDataDescription[] { new EndStepDataDescription { Name = "Result", Type = new QuameVex(typeof(string)), FlowDataName = "Text" } };
			// The start step's "done" outcome leads straight to the end step, so the output is the
			// input unchanged.
			flow.AddStepConnection(start, "done", 0, end, 0);

			DynamicORM orm = new DynamicORM();
			ElementRegistration registration;
			// The alias includes the flow id, so each run uses a new alias.
			string alias = "alias-" + flow.Id;
			string folderPath;
			using (UserContextHolder.Register(new SystemUserContext()))
			{
				string elementId = ConfigurationStorageService.Instance.CreateFlowWithId(new SystemUserContext(), flow.Id, "COMPONENTS FOLDER", flow.Name);
				registration = (ElementRegistration)orm.Fetch(typeof(ElementRegistration), elementId);
				registration.SetData(ObjectGraphSerializer.Serialize(flow));
				orm.Store(registration);
				EntityAliasService.Instance.AddEntityAlias(new SystemUserContext(), flow.Id, alias);
				Folder folder = (Folder)orm.Fetch(typeof(Folder), "COMPONENTS FOLDER");
				// UpdateFullPath is called before FullPath is read, because the FlowPath URL below
				// is built from that value.
				folder.UpdateFullPath();
				folderPath = folder.FullPath;
			}
			try
			{
				string baseUrl = Settings.GetSettings().PortalBaseUrl;
				using (HttpClient client = new HttpClient())
				{
					string login = client.GetStringAsync(baseUrl + "/REST/AccountService/LoginUser?userid=admin@vendor.example&password=admin&outputtype=JSON").Result;
					string session = JsonDocument.Parse(login).RootElement.GetProperty("LoginUserResult").GetProperty("SessionValue").GetString();
					// Both references must reach the same flow. The path is escaped as a single
					// query value, so its slashes and spaces stay inside FlowPath; for example
					// "a/b c" becomes "a%2Fb%20c".
					foreach (string refer in new[] { "FlowAlias=" + alias, "FlowPath=" + System.Uri.EscapeDataString(folderPath + "/" + flow.Name) })
					{
						// %20 in the query decodes to a space, so the flow receives "by alias" and
						// returns it unchanged under Done.Result.
						string answer = client.GetStringAsync(baseUrl + "/?" + refer + "&Action=api&outputtype=JSON&sessionId=" + session + "&Text=by%20alias").Result;
						Assert.Equal("by alias", JsonDocument.Parse(answer).RootElement.GetProperty("Done").GetProperty("Result").GetString());
					}
				}
			}
			finally
			{
				// Cleanup registers a system context again because the setup context was
				// registered only inside its own using block.
				using (UserContextHolder.Register(new SystemUserContext()))
				{
					EntityAliasService.Instance.RemoveEntityAlias(new SystemUserContext(), alias);
					orm.Delete(registration);
				}
			}
		}
	}
}
