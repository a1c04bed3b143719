/*
 * Two tests run against the shared server. One defines a data structure through
 * DataStructureService, reads it back and checks that a second structure with the same name is
 * refused. The other builds a flow in memory whose assign-form step waits for a response, stores
 * it with StoreFlow and starts it through FlowEngine. It then answers the assignment over the
 * portal's REST services with an HTTP client. Both tests first check that the fixture reported no
 * failure, and both make their service calls under a registered SystemUserContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Form.SimpleDataForms;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Xunit;

namespace RalroRel.Tests
{
	/// <summary>
	/// Tests in the "Server" collection share one ServerFixture and xUnit runs them one after
	/// another, not in parallel, which matters because they all use the same running server and the
	/// same stored folder.
	/// </summary>
	[Collection("Server")]
	public class DataStructureAndTaskTests
	{
		/// <summary>
		/// Each test checks this fixture's Failure first, so a server that did not come up fails
		/// the test at once instead of midway.
		/// </summary>
		private readonly ServerFixture server;

		public DataStructureAndTaskTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// A data structure with a text member, defined through DataStructureService, is read back by
		/// its full name with its member; a second structure under the same name is refused.
		/// </summary>
		[Fact]
		public void ADataStructureIsDefinedAndReadBack()
		{
			Assert.Null(server.Failure);
			SystemUserContext system = new SystemUserContext();
			// Every service call in this block runs while the system context is registered by the
			// using statement.
			using (UserContextHolder.Register(system))
			{
				// Format "N" gives 32 hex digits with no hyphens, and the first eight of them keep
				// the name unique across runs. Without that, the first AddDataStructure would
				// collide with a structure left by an earlier run.
				string name = "Customer" + Guid.NewGuid().ToString("N").Substring(0, 8);
				DefinedDataStructure structure = new DefinedDataStructure { DataTypeNameSpace = "DataStructureAndTask", DataTypeName = name, EntityFolderID = "COMPONENTS FOLDER" };
				structure.Children = new[] { new DefinedDataTypeDataMember { RelationshipName = "Name", RelatedToDataType = typeof(string).FullName } };
				DataStructureService.Instance.AddDataStructure(system, structure);

				// The lookup key is the namespace and type name joined by a dot. Assert.IsType
				// fails on a subclass as well, since it needs exactly DefinedDataStructure.
				DefinedDataStructure stored = Assert.IsType<DefinedDataStructure>(DataStructureService.Instance.GetDataStructureByName(system, "DataStructureAndTask." + name));
				Assert.Equal("Name", Assert.Single(stored.Children).RelationshipName);
				// The second structure repeats only the namespace and name, with no folder or
				// members, so the name is what the refusal is tested against.
				BusinessRuleException twice = Assert.Throws<BusinessRuleException>(() => DataStructureService.Instance.AddDataStructure(system, new DefinedDataStructure { DataTypeNameSpace = "DataStructureAndTask", DataTypeName = name }));
				Assert.Contains("already exists", twice.Message);
			}
		}

		/// <summary>
		/// A flow whose "Add Task" step assigns its form to the admin account, with the response paths
		/// Approve and Reject, waits; the task is listed for the admin through the REST Assignment
		/// service, an unknown response is refused, and the Approve response takes the flow on to its
		/// end.
		/// </summary>
		[Fact]
		public void AnAssignedTaskIsListedAndItsOutcomeEndsTheFlow()
		{
			Assert.Null(server.Failure);
			// Every REST call below starts with the portal base URL taken from the settings.
			string baseUrl = Settings.GetSettings().PortalBaseUrl;
			SystemUserContext system = new SystemUserContext();
			using (UserContextHolder.Register(system))
			{
				// A full GUID in the task name keeps it unique, and the Single lookup in the
				// assignment listing depends on that.
				string taskName = "Assigned Task " + Guid.NewGuid();
				// The form has one string field, Name, and the assign step refers to the form by
				// the registration id returned here.
				string formId = FormCreationUtility.CreateForm(new FormCreationParameters("COMPONENTS FOLDER", taskName + " Form"), new[] { new DataDescription(typeof(string), "Name", false) }, null);
				Flow flow = new Flow(taskName + " Flow");
				// The id is set before storing because StoreFlow creates the element under it and
				// the engine later loads the flow by it.
				flow.Id = SequentialGuid.NewGuid().ToString();
				FlowStep start = flow.AddStep(new FlowStep(new StartStep()));
				AssignFormStep assign = new AssignFormStep { RegistrationId = formId };
				// The task is assigned to the same account the REST login below uses, so that
				// account's listing shows it.
				assign.AssignToUser = new[] { AccountService.GetByEmail("admin@vendor.example").AccountID };
				// These response names are the outcomes the connections below follow, and a
				// response with any other name is the error the test expects.
				assign.ExtraResponsePaths = new[] { new NonFormResponsePath { OutcomeName = "Approve" }, new NonFormResponsePath { OutcomeName = "Reject" } };
				FlowStep task = flow.AddStep(new FlowStep(assign) { Name = taskName });
				FlowStep approved = flow.AddStep(new FlowStep(new EndStep("Approved")));
				FlowStep rejected = flow.AddStep(new FlowStep(new EndStep("Rejected")));
				// A connection joins an outcome name of one step to the next step. The start step
				// leaves by "done", and each response path leads to its own end step.
				flow.AddStepConnection(start, "done", 0, task, 0);
				flow.AddStepConnection(task, "Approve", 0, approved, 0);
				flow.AddStepConnection(task, "Reject", 0, rejected, 0);
				// The flow is stored before it is started because the engine loads it by id from
				// storage, not from this in-memory object.
				ElementRegistration registration = StoreFlow(flow);
				try
				{
					string flowTrackingId = SequentialGuid.NewGuid().ToString();
					// Starting runs the flow up to the waiting assign step. The tracking id is
					// kept so the running engine can be found again later.
					FlowExecutionStateInstruction started = FlowEngine.Start(FlowEngine.LoadFlowByID(flow.Id, false, true, false), new FlowStateData(), false, flowTrackingId).GetInstructionForCurrentUser();
					// A failed start comes back as an ExceptionResultInstruction. Any other
					// instruction casts to null, so the assertion passes.
					Assert.Null((started as ExceptionResultInstruction)?.ExceptionValue);

					using (HttpClient client = new HttpClient())
					{
						string login = client.GetStringAsync(baseUrl + "/REST/AccountService/LoginUser?userid=admin@vendor.example&password=admin&outputtype=JSON").Result;
						// The session value from the JSON login answer is sent as SessionId on
						// every Assignment call that follows.
						string session = JsonDocument.Parse(login).RootElement.GetProperty("LoginUserResult").GetProperty("SessionValue").GetString();
						string listing = client.GetStringAsync(baseUrl + "/REST/Assignment/GetMyCurrentAssignments?SessionId=" + session + "&outputtype=JSON").Result;
						// Single fails if the task is missing or listed twice, so this also checks
						// that exactly one assignment was created.
						JsonElement mine = JsonDocument.Parse(listing).RootElement.GetProperty("GetMyCurrentAssignmentsResult").EnumerateArray().Single(a => a.GetProperty("EntityName").GetString() == taskName);
						string assignmentId = mine.GetProperty("AssignmentId").GetString();

						// GetAsync is used here instead of GetStringAsync, which throws on a
						// non-success status; this call is expected to answer 500 with the error
						// text in its body.
						HttpResponseMessage unknown = client.GetAsync(baseUrl + "/REST/Assignment/ProcessFormAssignmentResponse?SessionId=" + session + "&assignmentId=" + assignmentId + "&response=Maybe&outputtype=JSON").Result;
						Assert.Equal(HttpStatusCode.InternalServerError, unknown.StatusCode);
						Assert.Contains("no outcome path respecting the response: Maybe", unknown.Content.ReadAsStringAsync().Result);

						// The engine can still be found after the refused response, so the unknown
						// response neither ended nor dropped the flow.
						Assert.NotNull(FlowEngine.GetFlowEngineWithoutCreate(flowTrackingId));

						HttpResponseMessage approve = client.GetAsync(baseUrl + "/REST/Assignment/ProcessFormAssignmentResponse?SessionId=" + session + "&assignmentId=" + assignmentId + "&response=Approve&outputtype=JSON").Result;
						Assert.Equal(HttpStatusCode.OK, approve.StatusCode);
						// The flow ran on to its end: its engine is gone and the task is no longer current.
						Assert.Null(FlowEngine.GetFlowEngineWithoutCreate(flowTrackingId));
						// The listing is fetched again to show that the answered assignment is no
						// longer current.
						listing = client.GetStringAsync(baseUrl + "/REST/Assignment/GetMyCurrentAssignments?SessionId=" + session + "&outputtype=JSON").Result;
						Assert.DoesNotContain(JsonDocument.Parse(listing).RootElement.GetProperty("GetMyCurrentAssignmentsResult").EnumerateArray(), a => a.GetProperty("AssignmentId").GetString() == assignmentId);
					}
				}
				finally
				{
					// The stored flow registration is deleted even when an assertion above failed.
					new DynamicORM().Delete(registration);
				}
			}
		}

		/// <summary>
		/// Creates a flow element under the flow's own id, fetches that element's registration and
		/// replaces its data with the serialized flow, so the engine loads exactly this graph. It
		/// returns the registration so the caller can delete it.
		/// </summary>
		private static ElementRegistration StoreFlow(Flow flow)
		{
			DynamicORM orm = new DynamicORM();
			string elementId = ConfigurationStorageService.Instance.CreateFlowWithId(new SystemUserContext(), flow.Id, "COMPONENTS FOLDER", flow.Name);
			ElementRegistration registration = (ElementRegistration)orm.Fetch(typeof(ElementRegistration), elementId);
			registration.SetData(ObjectGraphSerializer.Serialize(flow));
			// The serialized graph is stored only by this call; until then the element holds only
			// what CreateFlowWithId gave it.
			orm.Store(registration);
			return registration;
		}
	}
}
