using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using TorveNor;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.SearchFilters;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Xunit;

namespace RalroRel.Tests
{
	[Collection("Server")]
	public class ElementRegistrationTests
	{
		private readonly ServerFixture server;

		public ElementRegistrationTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// A flow element saved in a folder is listed there, a checkpoint keeps its version in its history
		/// folder, it is moved to another folder through /REST (FolderService.MoveToFolder),
		/// copied back, and deleted; moving it to a folder that does not exist is refused.
		/// </summary>
		[Fact]
		public void AnElementIsListedVersionedMovedCopiedAndDeleted()
		{
			Assert.Null(server.Failure);
			SystemUserContext system = new SystemUserContext();
			using (UserContextHolder.Register(system))
			{
				IConfigurationStorageService storage = ConfigurationStorageService.Instance;
				string first = FolderService.Instance.CreateSubFolder(system, SequentialGuid.NewGuid().ToString(), "Element Test A " + Guid.NewGuid(), null, "COMPONENTS FOLDER");
				string second = FolderService.Instance.CreateSubFolder(system, SequentialGuid.NewGuid().ToString(), "Element Test B " + Guid.NewGuid(), null, "COMPONENTS FOLDER");

				Flow flow = new Flow("Element Test Flow");
				string id = storage.CreateFlowWithId(system, SequentialGuid.NewGuid().ToString(), first, flow.Name);
				Assert.Contains(storage.FindConfigurationsInFolder(system, first, ElementType.Flow), e => e.ComponentRegistrationId == id);

				ElementRegistration registration = storage.GetByID(system, id);
				storage.SaveWithHistory(system, registration, ObjectGraphSerializer.Serialize(flow), null, null);
				storage.CreateCheckpoint(system, id, "First", "the first version");
				string history = storage.GetHistoryFolder(system, id, false);
				// The history is listed as the portal lists it, in a request of its own (this thread
				// still holds the history folder it made as its own uncommitted work).
				Assert.Contains(Task.Run(() => storage.FindConfigurationsInFolder(system, history, ElementType.Archive)).Result, e => e.Name == "First");

				string baseUrl = Settings.GetSettings().PortalBaseUrl;
				using (HttpClient client = new HttpClient())
				{
					string login = client.GetStringAsync(baseUrl + "/REST/AccountService/LoginUser?userid=admin@vendor.example&password=admin&outputtype=JSON").Result;
					string session = JsonDocument.Parse(login).RootElement.GetProperty("LoginUserResult").GetProperty("SessionValue").GetString();
					string move = baseUrl + "/REST/FolderService/MoveToFolder?SessionId=" + session + "&entityTypeName=" + typeof(ElementRegistration).FullName + "&entityId=" + id + "&outputtype=JSON&folderId=";

					Assert.Equal(HttpStatusCode.OK, client.GetAsync(move + second).Result.StatusCode);
					HttpResponseMessage refused = client.GetAsync(move + Guid.NewGuid()).Result;
					Assert.Equal(HttpStatusCode.InternalServerError, refused.StatusCode);
					Assert.Contains("was not found", refused.Content.ReadAsStringAsync().Result);
				}
				Assert.Contains(storage.FindConfigurationsInFolder(system, second, ElementType.Flow), e => e.ComponentRegistrationId == id);
				Assert.DoesNotContain(storage.FindConfigurationsInFolder(system, first, ElementType.Flow), e => e.ComponentRegistrationId == id);

				string copy = storage.CreateFlowCopy(system, id, "Element Test Copy", first);
				Assert.Contains(storage.FindConfigurationsInFolder(system, first, ElementType.Flow), e => e.ComponentRegistrationId == copy && e.Name == "Element Test Copy");

				storage.Delete(system, id);
				Assert.DoesNotContain(storage.FindConfigurationsInFolder(system, second, ElementType.Flow), e => e.ComponentRegistrationId == id);
			}
		}

		/// <summary>
		/// The filter that drops dead-end steps (AtLeastOneDataSearchFilter) keeps a step with two
		/// outcomes that both give data.
		/// </summary>
		[Fact]
		public void AStepWithTwoOutcomesGivingDataIsNotADeadEnd()
		{
			Assert.Null(server.Failure);
			using (UserContextHolder.Register(new SystemUserContext()))
			{
				ElementRegistration step = new ElementRegistration();
				step.OutcomeData = new[]
				{
					new OutcomeScenarioData("Approved", new DataDescription(typeof(string), "Note")),
					new OutcomeScenarioData("Rejected", new DataDescription(typeof(string), "Reason"))
				};
				Assert.True(new AtLeastOneDataSearchFilter().IsAvailableInResults(step));
			}
		}
	}
}
