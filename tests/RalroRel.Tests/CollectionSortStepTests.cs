/*
 * Checks that adding a collection sort step to a stored flow makes the step's own sort flow. The
 * steps run in the same order as in the filter test: create and save the flow, reload it, add the
 * step, then call AddedToFlow by hand. The sort flow's id, folder, behavior type and three end
 * outcomes are then checked.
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
	public class CollectionSortStepTests
	{
		private readonly ServerFixture server;

		public CollectionSortStepTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// A collection sort step added to a flow makes its sort flow beside it (id: the flow's id
		/// and the step's), of the collection sort behavior, ending in the three sort outcomes.
		/// </summary>
		[Fact]
		public void TheStepMakesItsSortFlow()
		{
			Assert.Null(server.Failure);
			SystemUserContext system = new SystemUserContext();
			using (UserContextHolder.Register(system))
			{
				string folder = FolderService.Instance.CreateSubFolder(system, SequentialGuid.NewGuid().ToString(), "Sort Test " + Guid.NewGuid(), null, "COMPONENTS FOLDER");
				Flow flow = new Flow("Sorting");
				// The flow is saved before the step is added and reloaded by id, so the step is
				// added to the stored flow.
				string flowId = ConfigurationStorageService.Instance.CreateFlowWithId(system, SequentialGuid.NewGuid().ToString(), folder, flow.Name);
				ConfigurationStorageService.Instance.SaveWithConfigurationData(system, ConfigurationStorageService.GetInternal(system, flowId), ObjectGraphSerializer.Serialize(flow));
				flow = FlowEngine.LoadFlowByID(flowId, false, false);

				CollectionSortStep step = new CollectionSortStep();
				FlowStep flowStep = new FlowStep { WrappedStep = step, Name = "Sort" };
				flow.AddStep(flowStep);
				((IAddedToFlow)step).AddedToFlow();

				// The id is the flow's id, a dot, and the step's id. For example, flow "F" and
				// step "S" give "F.S".
				Assert.Equal(flowId + "." + flowStep.Id, step.AssociatedFlowId);
				ElementRegistration sortFlow = ConfigurationStorageService.GetInternal(system, step.AssociatedFlowId);
				// The sort flow is stored in the same folder as the flow that holds the step.
				Assert.Equal(folder, sortFlow.EntityFolderID);
				// The registration records the collection sort behavior by its full type name.
				Assert.Equal("TorveNor.Design.Flow.CollectionSortFlowBehavior", sortFlow.BehaviorType);
				string[] outcomes = FlowEngine.LoadFlowByID(step.AssociatedFlowId, false, false).GetStepsOfType(typeof(EndStep)).Select(s => ((EndStep)s.WrappedStep).OutcomeName).ToArray();
				// Both sides are sorted, so the three outcome constants match whatever order the
				// end steps are listed in.
				Assert.Equal(new[] { CollectionSortStep.FIRST_FIRST, CollectionSortStep.SECOND_FIRST, CollectionSortStep.SAME }.OrderBy(o => o), outcomes.OrderBy(o => o));
			}
		}
	}
}
