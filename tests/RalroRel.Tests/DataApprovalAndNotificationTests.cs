/*
 * Covers a data structure compiled at run time and used in a flow, an approval chain answered over
 * REST, pop-up notifications read through a client events session, and a "Notification To Me"
 * rule. StoreFlow registers a flow in "COMPONENTS FOLDER" and returns the registration that the
 * tests delete in finally. StartFlow runs a flow and returns its engine by tracking id. Login,
 * Tasks, Answer, Post and Call wrap the REST calls; they all take a session from Login and the
 * base URL read when the class is constructed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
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
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Approvals;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Xunit;

namespace RalroRel.Tests
{
	[Collection("Server")]
	public class DataApprovalAndNotificationTests
	{
		private readonly ServerFixture server;
		private readonly string baseUrl = Settings.GetSettings().PortalBaseUrl;

		public DataApprovalAndNotificationTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// A data structure defined through DataStructureService gets its class and data service,
		/// generated from the templates and compiled in the data structures' code bucket; a flow takes
		/// an instance as its input and stores it through the data service's step, and the instance
		/// is read back by its id. A member of a type that does not exist is refused by the compiler.
		/// </summary>
		[Fact]
		public void ADataStructureInstanceIsTakenByAFlowStoredAndReadBack()
		{
			Assert.Null(server.Failure);
			SystemUserContext system = new SystemUserContext();
			using (UserContextHolder.Register(system))
			{
				// Eight hex digits of a GUID keep the type name unique across runs. For example,
				// "Order1a2b3c4d".
				string name = "Order" + Guid.NewGuid().ToString("N").Substring(0, 8);
				DefinedDataStructure structure = new DefinedDataStructure { DataTypeNameSpace = "DataApprovalAndNotification", DataTypeName = name, EntityFolderID = "COMPONENTS FOLDER" };
				// A single member, "Customer", of type string.
				structure.Children = new[] { new DefinedDataTypeDataMember { RelationshipName = "Customer", RelatedToDataType = typeof(string).FullName } };
				DataStructureService.Instance.AddDataStructure(system, structure);

				Type type = TypeUtilities.FindTypeByFullName("DataApprovalAndNotification." + name, true);
				Assert.NotNull(type);
				object order = Activator.CreateInstance(type);
				// The property is set by reflection, because the type exists only after
				// AddDataStructure has compiled it.
				type.GetProperty("Customer").SetValue(order, "Ada");

				Flow flow = new Flow(name + " Flow");
				flow.Id = SequentialGuid.NewGuid().ToString();
				FlowStep start = flow.AddStep(new FlowStep(new StartStep()));
				// The data service and its method are named from the structure's name. For
				// example, "Order1a2b3c4d" gives the type
				// "DataApprovalAndNotification.Order1a2b3c4dDataService" and the method
				// "SaveOrder1a2b3c4d".
				FlowStep save = flow.AddStep(new FlowStep(new InvokeMethodStep("DataApprovalAndNotification." + name + "DataService", "Save" + name, null)) { Name = "Save" });
				save.AddInputMapping(new SelectValueInputMapping { InputDataName = "item", DataPath = "Order" });
				FlowStep end = flow.AddStep(new FlowStep(new EndStep("Done")));
				(end.WrappedStep as EndStep).InputDataDefinitions = new[] { new EndStepDataDescription { Name = "Id", Type = new QuameVex(typeof(string)), FlowDataName = "Save_Output" } };
				// The end step returns "Id" from "Save_Output", the output of the step named Save.
				flow.AddStepConnection(start, "done", 0, save, 0);
				flow.AddStepConnection(save, "Done", 0, end, 0);
				ElementRegistration registration = StoreFlow(flow);
				try
				{
					FlowExecutionStateInstruction instruction = FlowEngine.Start(FlowEngine.LoadFlowByID(flow.Id, false, true, false), new FlowStateData(new[] { new KeyValuePair<string, object>("Order", order) }), false, SequentialGuid.NewGuid().ToString()).GetInstructionForCurrentUser();
					Assert.Null((instruction as ExceptionResultInstruction)?.ExceptionValue);
					string id = DataPair.GetValue<string>(Assert.IsType<FlowCompletedInstruction>(instruction).ResultData, "Id");

					// The instance is fetched by its type and the id that the save step returned.
					object stored = new DynamicORM().Fetch(type, id);
					Assert.Equal("Ada", type.GetProperty("Customer").GetValue(stored));
				}
				finally
				{
					// Deletes the flow's registration once the run is over, whether it passed or
					// not.
					new DynamicORM().Delete(registration);
				}

				// A member of a type that does not exist: the compile is refused and the structure is
				// marked invalid, so that it is left out of the next builds.
				DefinedDataStructure broken = new DefinedDataStructure { DataTypeNameSpace = "DataApprovalAndNotification", DataTypeName = name + "Broken", EntityFolderID = "COMPONENTS FOLDER" };
				broken.Children = new[] { new DefinedDataTypeDataMember { RelationshipName = "Missing", RelatedToDataType = "DataApprovalAndNotification.Nowhere" } };
				// The structure with a member of a missing type must fail in AddDataStructure
				// itself.
				BusinessRuleException refused = Assert.Throws<BusinessRuleException>(() => DataStructureService.Instance.AddDataStructure(system, broken));
				Assert.Contains("Error compiling generated code", refused.Message);
				Assert.False(((DefinedDataStructure)DataStructureService.GetDataStructureByName(broken.DataTypeFullName)).HasRealType);
			}
		}

		/// <summary>
		/// An approval chain of two levels of the admin account, with a level that names no approver
		/// between them (skipped): the flow gets each level's approvers (Get Next Approvers) and assigns
		/// the task to the admin. Approving the first level takes the flow on to the second level's
		/// task, and the answered task is completed when the waiting flow is stored; approving that one
		/// ends the flow "Approved". In a second run, rejecting the first level ends it "Rejected".
		/// </summary>
		[Fact]
		public void AnApprovalChainIsApprovedLevelByLevelAndRejected()
		{
			Assert.Null(server.Failure);
			SystemUserContext system = new SystemUserContext();
			using (UserContextHolder.Register(system))
			using (HttpClient client = new HttpClient())
			{
				// Tasks filters assignments by this name, so the GUID keeps tasks from other runs
				// out of the list.
				string taskName = "Approval " + Guid.NewGuid();
				Flow flow = ApprovalFlow(taskName);
				ElementRegistration registration = StoreFlow(flow);
				try
				{
					string session = Login(client);
					FlowEngine approved = StartFlow(flow.Id);
					// The flow waits at the first level's task, which must be the only task with
					// this name.
					string first = Assert.Single(Tasks(client, session, taskName));
					Answer(client, session, first, "Approve");
					// Approving sends the flow back to Next, which skips the empty middle level
					// and assigns a new task for the third level.
					string second = Assert.Single(Tasks(client, session, taskName));
					Assert.NotEqual(first, second);
					Answer(client, session, second, "Approve");
					Assert.Empty(Tasks(client, session, taskName));
					// ResultPath of the first result is the outcome of the end step that the flow
					// reached.
					Assert.Equal("Approved", ((CompletedResult)approved.GetTopFlowTrackingData().Result).Results[0].ResultPath);

					// A second run starts on the same stored flow; rejecting its first task ends
					// it at once.
					FlowEngine rejected = StartFlow(flow.Id);
					Answer(client, session, Assert.Single(Tasks(client, session, taskName)), "Reject");
					Assert.Empty(Tasks(client, session, taskName));
					Assert.Equal("Rejected", ((CompletedResult)rejected.GetTopFlowTrackingData().Result).Results[0].ResultPath);
				}
				finally
				{
					new DynamicORM().Delete(registration);
				}
			}
		}

		/// <summary>
		/// The portal's client events session registers for the pop-up notifications
		/// (ClientEventsService); a pop-up sent to the admin account through NotificationService is
		/// listed by the session's wait for events (WaitForEventService). A pop-up to an unknown
		/// account is refused.
		/// </summary>
		[Fact]
		public void APopupNotificationIsListedForTheAccount()
		{
			Assert.Null(server.Failure);
			using (HttpClient client = new HttpClient())
			{
				string session = Login(client);
				string events = Guid.NewGuid().ToString();
				// The one event id that is registered and waited for is the UI notification queue.
				string[] popups = { TorveNor.ServiceLayer.Constants.UI_NOTIFICATION_QUEUE_NAME };
				// The session is registered for events before the pop-up is sent, and the test
				// keeps that order.
				Call(client, session, "ClientEventsService/RegisterForEvents", new { clientEventsSessionId = events, eventIDs = popups });
				string subject = "Pop-up " + Guid.NewGuid();
				string admin = AccountService.GetByEmail("admin@vendor.example").AccountID;
				// The identifier type is sent as the string "AccountID" in the JSON body.
				Call(client, session, "NotificationService/SendPopupNotificationToAccount", new { accountID = admin, identifierType = "AccountID", message = new { Subject = subject, Text = "listed" } });

				// The events returned by the wait are searched as text for the subject.
				string listed = Call(client, session, "WaitForEventService/WaitForEvents", new { clientEventsSessionID = events, clientEvents = popups });
				Assert.Contains(subject, listed);

				string unknown = Guid.NewGuid().ToString();
				// Post is used here instead of Call, because Call would fail the test on the
				// expected error status.
				HttpResponseMessage refused = Post(client, session, "NotificationService/SendPopupNotificationToAccount", new { accountID = unknown, identifierType = "AccountID", message = new { Subject = subject, Text = "none" } });
				Assert.Equal(HttpStatusCode.InternalServerError, refused.StatusCode);
				Assert.Contains("could not find account with AccountID " + unknown, refused.Content.ReadAsStringAsync().Result);
			}
		}

		/// <summary>
		/// A folder's "Notification To Me" saved with the type "Comment Created" in its editor is a rule
		/// of that type's id, found among the folder's notifications of that type.
		/// </summary>
		[Fact]
		public void ANotificationToMeIsFoundForItsType()
		{
			Assert.Null(server.Failure);
			SystemUserContext system = new SystemUserContext();
			using (UserContextHolder.Register(system))
			{
				string folder = FolderService.Instance.CreateSubFolder(system, SequentialGuid.NewGuid().ToString(), "Notify Me " + Guid.NewGuid(), null, "COMPONENTS FOLDER");
				// The single create action named "Notification To Me" among the folder's create
				// actions; as an EditObjectAction it gives an edit context id.
				EditObjectAction toMe = (EditObjectAction)FolderService.GetCreateActions(FolderService.Instance.GetByID(system, folder), system).Single(a => a.Name == "Notification To Me");
				string context = toMe.GetContextID(system);
				// Sets NotificationTypeName under the "[Settings]" path to "Comment Created".
				// EditComplete with Saved then stores the edit as a notification rule.
				ContextProviderService.Instance.SetValue(system, context, new[] { "[Settings]", "NotificationTypeName" }, new DataPair("value", "Comment Created"));
				ContextProviderService.Instance.EditComplete(system, context, EditCompleteType.Saved);

				// Exactly one rule of this type must belong to the new folder.
				Notification rule = NotificationService.Instance.GetNotificationsInFolderByTypes(system, folder, new[] { "Comment Created" }).Single(n => n.EntityFolderID == folder);
				Assert.Equal(NotificationService.Instance.GetNotificationTypeByName(system, "Comment Created").NotificationTypeID, rule.NotificationTypeID);
			}
		}

		/// <summary>
		/// Serializes the body as JSON and puts the session and output type in the query. It does
		/// not check the status, so callers can inspect a failure.
		/// </summary>
		private HttpResponseMessage Post(HttpClient client, string session, string serviceMethod, object body)
		{
			return client.PostAsync(baseUrl + "/REST/" + serviceMethod + "?SessionId=" + session + "&outputtype=JSON", new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json")).Result;
		}

		/// <summary>
		/// Fails the test, with the response body as the message, on any status that is not a
		/// success, and returns the body otherwise.
		/// </summary>
		private string Call(HttpClient client, string session, string serviceMethod, object body)
		{
			HttpResponseMessage answer = Post(client, session, serviceMethod, body);
			string text = answer.Content.ReadAsStringAsync().Result;
			Assert.True(answer.IsSuccessStatusCode, text);
			return text;
		}

		/// <summary>
		/// Builds the approval flow: Start, then Create (the chain), then Next (the approvers).
		/// Next loops to the task for each level, and the task's Approve and Reject outcomes lead
		/// back to Next or to the Rejected end. The task form has one string field, "Comment".
		/// </summary>
		private static Flow ApprovalFlow(string taskName)
		{
			string formId = FormCreationUtility.CreateForm(new FormCreationParameters("COMPONENTS FOLDER", taskName + " Form"), new[] { new DataDescription(typeof(string), "Comment", false) }, null);
			ApprovalData level = new ApprovalData { Approvers = new[] { new ApproverInfo { Type = ApproverType.User, Name = "admin@vendor.example" } } };
			Flow flow = new Flow(taskName + " Flow");
			flow.Id = SequentialGuid.NewGuid().ToString();
			FlowStep start = flow.AddStep(new FlowStep(new StartStep()));
			// The three levels are: the admin account, an empty level with no approver, and the
			// admin account again.
			FlowStep chain = flow.AddStep(new FlowStep(new CreateApprovalChainStep { Chain = new ApprovalChainEntityDto { Levels = new[] { level, new ApprovalData(), level } } }) { Name = "Create" });
			FlowStep next = flow.AddStep(new FlowStep(new GetNextApproversStep()) { Name = "Next" });
			next.AddInputMapping(new SelectValueInputMapping { InputDataName = "Chain", DataPath = "Chain" });
			AssignFormStep assign = new AssignFormStep { RegistrationId = formId };
			assign.AssignToUser = new[] { AccountService.GetByEmail("admin@vendor.example").AccountID };
			// Approve and Reject are outcomes outside the form, answered by name through
			// ProcessFormAssignmentResponse.
			assign.ExtraResponsePaths = new[] { new NonFormResponsePath { OutcomeName = "Approve" }, new NonFormResponsePath { OutcomeName = "Reject" } };
			FlowStep task = flow.AddStep(new FlowStep(assign) { Name = taskName });
			FlowStep approved = flow.AddStep(new FlowStep(new EndStep("Approved")));
			FlowStep rejected = flow.AddStep(new FlowStep(new EndStep("Rejected")));
			// the flow's first end step is named "Done" when it is added
			((EndStep)approved.WrappedStep).OutcomeName = "Approved";
			flow.AddStepConnection(start, "done", 0, chain, 0);
			flow.AddStepConnection(chain, "Done", 0, next, 0);
			// Next leads to the task while a level with approvers is left ("Next Level"), and to
			// Approved when none is left ("Done").
			flow.AddStepConnection(next, "Next Level", 0, task, 0);
			flow.AddStepConnection(next, "Done", 0, approved, 0);
			flow.AddStepConnection(task, "Approve", 0, next, 0);
			flow.AddStepConnection(task, "Reject", 0, rejected, 0);
			return flow;
		}

		/// <summary>
		/// A tracking id of its own lets the engine be fetched again after the start instruction
		/// returns with the flow waiting at its task.
		/// </summary>
		private static FlowEngine StartFlow(string flowId)
		{
			string flowTrackingId = SequentialGuid.NewGuid().ToString();
			FlowExecutionStateInstruction started = FlowEngine.Start(FlowEngine.LoadFlowByID(flowId, false, true, false), new FlowStateData(), false, flowTrackingId).GetInstructionForCurrentUser();
			Assert.Null((started as ExceptionResultInstruction)?.ExceptionValue);
			return FlowEngine.GetFlowEngineWithoutCreate(flowTrackingId);
		}

		private string Login(HttpClient client)
		{
			string login = client.GetStringAsync(baseUrl + "/REST/AccountService/LoginUser?userid=admin@vendor.example&password=admin&outputtype=JSON").Result;
			return JsonDocument.Parse(login).RootElement.GetProperty("LoginUserResult").GetProperty("SessionValue").GetString();
		}

		/// <summary>
		/// Lists the current assignments of the logged-in account and returns the ids of those
		/// named taskName; the array is empty when there are none.
		/// </summary>
		private string[] Tasks(HttpClient client, string session, string taskName)
		{
			string listing = client.GetStringAsync(baseUrl + "/REST/Assignment/GetMyCurrentAssignments?SessionId=" + session + "&outputtype=JSON").Result;
			return JsonDocument.Parse(listing).RootElement.GetProperty("GetMyCurrentAssignmentsResult").EnumerateArray()
				.Where(a => a.GetProperty("EntityName").GetString() == taskName).Select(a => a.GetProperty("AssignmentId").GetString()).ToArray();
		}

		/// <summary>
		/// Answers an assignment over REST with the outcome name, and fails with the response body
		/// on any status that is not a success.
		/// </summary>
		private void Answer(HttpClient client, string session, string assignmentId, string response)
		{
			HttpResponseMessage answer = client.GetAsync(baseUrl + "/REST/Assignment/ProcessFormAssignmentResponse?SessionId=" + session + "&assignmentId=" + assignmentId + "&response=" + response + "&outputtype=JSON").Result;
			Assert.True(answer.IsSuccessStatusCode, answer.Content.ReadAsStringAsync().Result);
		}

		/// <summary>
		/// Creates the flow's registration in "COMPONENTS FOLDER" under the flow's own id. It then
		/// fetches the registration, sets the serialized flow as its data and stores it. The
		/// registration is returned so that the caller can delete it.
		/// </summary>
		private static ElementRegistration StoreFlow(Flow flow)
		{
			DynamicORM orm = new DynamicORM();
			string elementId = ConfigurationStorageService.Instance.CreateFlowWithId(new SystemUserContext(), flow.Id, "COMPONENTS FOLDER", flow.Name);
			ElementRegistration registration = (ElementRegistration)orm.Fetch(typeof(ElementRegistration), elementId);
			registration.SetData(ObjectGraphSerializer.Serialize(flow));
			orm.Store(registration);
			return registration;
		}
	}
}
