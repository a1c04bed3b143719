/*
 * Adds and edits a flow sample through the sample editor's context on the server side, running as
 * the system user. A folder and a flow with one string input "City" are stored, and a mapping
 * context is built from the stored flow. Each Register call returns a context id whose owned
 * DynamicObjectContextProvider holds the editable values. Saving with EditComplete stores the
 * sample, which is then fetched through the ORM and reopened for editing.
 */
using System;
using System.Linq;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Debugging.Samples;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Xunit;

namespace RalroRel.Tests
{
	[Collection("Server")]
	public class SampleServiceTests
	{
		private readonly ServerFixture server;

		public SampleServiceTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// The sample editor's context for a flow holds the sample's name and the flow's inputs; saved,
		/// it stores a sample of that flow, which the edit context reads back. A sample without a
		/// name is refused.
		/// </summary>
		[Fact]
		public void ASampleOfAFlowIsAddedAndEdited()
		{
			Assert.Null(server.Failure);
			SystemUserContext system = new SystemUserContext();
			// The system user context stays registered for the whole block and is released when
			// the registration is disposed.
			using (UserContextHolder.Register(system))
			{
				string folder = FolderService.Instance.CreateSubFolder(system, SequentialGuid.NewGuid().ToString(), "Sample Test " + Guid.NewGuid(), null, "COMPONENTS FOLDER");
				Flow flow = new Flow("Sample Test Flow");
				flow.InputData = new[] { new DataDescription(typeof(string), "City") };
				string flowId = ConfigurationStorageService.Instance.CreateFlowWithId(system, SequentialGuid.NewGuid().ToString(), folder, flow.Name);
				ElementRegistration registration = ConfigurationStorageService.GetInternal(system, flowId);
				// The flow is created empty and its serialized graph is saved afterwards, so the
				// mapping context read next sees the City input.
				ConfigurationStorageService.Instance.SaveWithConfigurationData(system, registration, ObjectGraphSerializer.Serialize(flow));
				MappingContext mapping = MappingContext.CreateFromRegistration(ConfigurationStorageService.GetInternal(system, flowId));

				string contextId = SampleService.Instance.RegisterContextToAddSample(system, mapping, null);
				// Among the owned contexts, only the dynamic object provider carries the sample's
				// fields: the flow inputs plus Sample Name.
				DynamicObjectContextProvider inputs = (DynamicObjectContextProvider)ContextProviderRegistration.Get(contextId, true, true, false).OwnedContexts.First(c => c is DynamicObjectContextProvider);
				Assert.Contains(inputs.Target.Data, d => d.Name == "City");
				inputs.Target.Data.First(d => d.Name == "City").OutputValue = "Paris";
				// No Sample Name was set, so the save is refused with a BusinessRuleException.
				Assert.Throws<BusinessRuleException>(() => ContextProviderService.Instance.EditComplete(system, contextId, EditCompleteType.Saved));

				// The refused context is not reused; a fresh one is registered for the save that
				// must succeed.
				contextId = SampleService.Instance.RegisterContextToAddSample(system, mapping, null);
				inputs = (DynamicObjectContextProvider)ContextProviderRegistration.Get(contextId, true, true, false).OwnedContexts.First(c => c is DynamicObjectContextProvider);
				inputs.Target.Data.First(d => d.Name == "City").OutputValue = "Paris";
				inputs.Target.Data.First(d => d.Name == "Sample Name").OutputValue = "In Paris";
				ContextProviderService.Instance.EditComplete(system, contextId, EditCompleteType.Saved);
				// Samples without flows are skipped by the null check, and Single also proves that
				// only one sample of this flow was stored.
				FlowSample sample = new ORM<FlowSample>().Fetch().Single(s => s.ForFlows != null && s.ForFlows.Contains(flowId));
				Assert.Equal("In Paris", sample.Name);
				Assert.Equal("Paris", sample.Data.Single(d => d.Name == "City").OutputValue);

				// Reopening by sample id must load the stored City value back into the editor's
				// inputs.
				contextId = SampleService.Instance.RegisterContextToEditSample(system, mapping, sample.Id);
				inputs = (DynamicObjectContextProvider)ContextProviderRegistration.Get(contextId, true, true, false).OwnedContexts.First(c => c is DynamicObjectContextProvider);
				Assert.Equal("Paris", inputs.Target.Data.Single(d => d.Name == "City").OutputValue);
			}
		}
	}
}
