/*
 * Builds a flow that uses the core ReplaceText step to replace "flow" with "engine" in its input
 * Text, then stores it. It runs the flow over HTTP in two ways: through the API action with a
 * session from the REST login, and through the web hook action posted with the user credentials in
 * its data. Each answer is checked, and the finally block deletes the stored registration.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.WebHooks;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Xunit;

namespace RalroRel.Tests
{
	[Collection("Server")]
	public class FlowApiUrlTests
	{
		private readonly ServerFixture server;

		public FlowApiUrlTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// A flow with the input "Text" (replaced by the core text step, handed on by the end step
		/// "Done") run through the portal's integration URL "?FlowId={id}&amp;Action=api": with the
		/// admin's session and the input in the query string it answers {"Done":{"Result":...}}; its web
		/// hook URL, posted by WebHookUtility with the credentials in the JSON body, runs it, and a
		/// wrong password is an error, not the login page.
		/// </summary>
		[Fact]
		public void TheIntegrationUrlRunsTheFlowAndGivesItsOutput()
		{
			Assert.Null(server.Failure);
			Flow flow = new Flow("Flow Api Url Replace Text");
			flow.Id = SequentialGuid.NewGuid().ToString();
			flow.InputData = new[] { new DataDescription(typeof(string), "Text") };
			FlowStep start = flow.AddStep(new FlowStep(new StartStep()));
			// This step is named Replace, and the end step maps its Result from Replace_Output.
			FlowStep replace = flow.AddStep(new FlowStep(new InvokeMethodStep(typeof(StringSteps).FullName, nameof(StringSteps.ReplaceText), null)) { Name = "Replace" });
			// source takes the flow input Text, while toReplace and replaceWith are constants.
			replace.AddInputMapping(new SelectValueInputMapping { InputDataName = "source", DataPath = "Text" });
			replace.AddInputMapping(new ConstantInputMapping { InputDataName = "toReplace", Value = "flow" });
			replace.AddInputMapping(new ConstantInputMapping { InputDataName = "replaceWith", Value = "engine" });
			FlowStep end = flow.AddStep(new FlowStep(new EndStep("Done")));
			(end.WrappedStep as EndStep).InputDataDefinitions = new EndStepDataDescription[] { new EndStepDataDescription { Name = "Result", Type = new QuameVex(typeof(string)), FlowDataName = "Replace_Output" } };
			flow.AddStepConnection(start, "done", 0, replace, 0);
			// ReplaceText leaves by its Done outcome, which leads to the end step.
			flow.AddStepConnection(replace, "Done", 0, end, 0);

			DynamicORM orm = new DynamicORM();
			ElementRegistration registration;
			using (UserContextHolder.Register(new SystemUserContext()))
			{
				string elementId = ConfigurationStorageService.Instance.CreateFlowWithId(new SystemUserContext(), flow.Id, "COMPONENTS FOLDER", flow.Name);
				registration = (ElementRegistration)orm.Fetch(typeof(ElementRegistration), elementId);
				registration.SetData(ObjectGraphSerializer.Serialize(flow));
				orm.Store(registration);
			}
			try
			{
				string baseUrl = Settings.GetSettings().PortalBaseUrl;
				using (HttpClient client = new HttpClient())
				{
					string login = client.GetStringAsync(baseUrl + "/REST/AccountService/LoginUser?userid=admin@vendor.example&password=admin&outputtype=JSON").Result;
					string session = JsonDocument.Parse(login).RootElement.GetProperty("LoginUserResult").GetProperty("SessionValue").GetString();

					// The query sets Text to "a flow run", and replacing "flow" with "engine"
					// gives "a engine run", the value checked under Done.Result.
					string answer = client.GetStringAsync(baseUrl + "/?FlowId=" + flow.Id + "&Action=api&outputtype=JSON&sessionId=" + session + "&Text=a%20flow%20run").Result;
					Assert.Equal("a engine run", JsonDocument.Parse(answer).RootElement.GetProperty("Done").GetProperty("Result").GetString());
				}

				// The web hook URL uses Action=webhook instead of api and carries no session. The
				// credentials travel in the posted data instead.
				string hook = Settings.GetSettings().PortalBaseUrl + "/?FlowId=" + flow.Id + "&Action=webhook";
				// The correct password must make Send return true.
				Assert.True(WebHookUtility.Send(new WebHookRequest { Type = RequestType.Post, Url = hook, Data = new Dictionary<string, object> { { "userid", "admin@vendor.example" }, { "password", "admin" }, { "Text", "a flow" } } }));
				// The same post with a wrong password must make Send return false.
				Assert.False(WebHookUtility.Send(new WebHookRequest { Type = RequestType.Post, Url = hook, Data = new Dictionary<string, object> { { "userid", "admin@vendor.example" }, { "password", "wrong" }, { "Text", "a flow" } } }));
			}
			finally
			{
				// The registration is deleted under a fresh system context, whatever happened in
				// the try block.
				using (UserContextHolder.Register(new SystemUserContext()))
					orm.Delete(registration);
			}
		}
	}
}
