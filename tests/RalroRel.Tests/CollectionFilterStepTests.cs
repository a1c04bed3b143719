/*
 * Checks that adding a collection filter step to a stored flow makes the step's own filter flow.
 * The flow is created, saved and reloaded first, and the step is then added with AddStep, after
 * which AddedToFlow is called by hand. The filter flow is then looked up by the step's associated
 * id, and its folder and end outcomes are checked.
 */
using System;
using System.Linq;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Xunit;

namespace RalroRel.Tests
{
	[Collection("Server")]
	public class CollectionFilterStepTests
	{
		private readonly ServerFixture server;

		public CollectionFilterStepTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// A collection filter step added to a flow makes its filter flow beside it (id: the flow's id and
		/// the step's), of the collection filter behavior, ending in the include and exclude outcomes.
		/// </summary>
		[Fact]
		public void TheStepMakesItsFilterFlow()
		{
			Assert.Null(server.Failure);
			SystemUserContext system = new SystemUserContext();
			using (UserContextHolder.Register(system))
			{
				string folder = FolderService.Instance.CreateSubFolder(system, SequentialGuid.NewGuid().ToString(), "Filter Test " + Guid.NewGuid(), null, "COMPONENTS FOLDER");
				Flow flow = new Flow("Filtering");
				// The registration is created in the new folder, the empty flow is saved into it,
				// and the flow is reloaded by id before the step is added.
				string flowId = ConfigurationStorageService.Instance.CreateFlowWithId(system, SequentialGuid.NewGuid().ToString(), folder, flow.Name);
				ConfigurationStorageService.Instance.SaveWithConfigurationData(system, ConfigurationStorageService.GetInternal(system, flowId), ObjectGraphSerializer.Serialize(flow));
				flow = FlowEngine.LoadFlowByID(flowId, false, false);

				CollectionFilterStep step = new CollectionFilterStep();
				FlowStep flowStep = new FlowStep { WrappedStep = step, Name = "Filter" };
				flow.AddStep(flowStep);
				((IAddedToFlow)step).AddedToFlow();

				// The id is the flow's id, a dot, and the step's id. For example, flow "F" and
				// step "S" give "F.S".
				Assert.Equal(flowId + "." + flowStep.Id, step.AssociatedFlowId);
				ElementRegistration filterFlow = ConfigurationStorageService.GetInternal(system, step.AssociatedFlowId);
				// The filter flow is stored in the same folder as the flow that holds the step.
				Assert.Equal(folder, filterFlow.EntityFolderID);
				string[] outcomes = FlowEngine.LoadFlowByID(step.AssociatedFlowId, false, false).GetStepsOfType(typeof(EndStep)).Select(s => ((EndStep)s.WrappedStep).OutcomeName).ToArray();
				// The outcomes are sorted, so the check does not depend on the order in which the
				// end steps are listed.
				Assert.Equal(new[] { "Exclude From Collection", "Include In Collection" }, outcomes.OrderBy(o => o));
			}
		}
	}
}
