/*
 * Checks that saving a matrix rule records the flows it refers to, both as element usages and
 * among its export entities. A throwaway folder holds two empty flows: one is set as the rule's
 * left flow and one is run by a cell action. The rule is saved as serialized configuration data.
 * Usages are written by a job the save queues, so the test polls for them before asserting.
 */
using System;
using System.Threading;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.RuleAction;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Xunit;

namespace RalroRel.Tests
{
	[Collection("Server")]
	public class MatrixRuleDependencyTests
	{
		private readonly ServerFixture server;

		public MatrixRuleDependencyTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// A saved matrix rule's left flow and the flow a cell's action runs are stored as its dependencies
		/// (by the job the save queues) and are exported with it, as the suite's
		/// MatrixRuleTests.ExportWithDependencies expects.
		/// </summary>
		[Fact]
		public void AMatrixRulesFlowsAreItsDependenciesAndExportedWithIt()
		{
			Assert.Null(server.Failure);
			SystemUserContext system = new SystemUserContext();
			using (UserContextHolder.Register(system))
			{
				string folder = FolderService.Instance.CreateSubFolder(system, SequentialGuid.NewGuid().ToString(), "Matrix Dependency Test " + Guid.NewGuid(), null, "COMPONENTS FOLDER");
				string leftFlowId = ConfigurationStorageService.Instance.CreateFlowWithId(system, SequentialGuid.NewGuid().ToString(), folder, "Left");
				string actionFlowId = ConfigurationStorageService.Instance.CreateFlowWithId(system, SequentialGuid.NewGuid().ToString(), folder, "Action");
				string id = SequentialGuid.NewGuid().ToString();
				MatrixRule matrixRule = new MatrixRule(id) { Name = "Dependency Test Matrix Rule", LeftFlowId = leftFlowId, AllowActions = true };
				// The run-flow action is placed in the cell at row "row" and column "column";
				// AllowActions is set on the rule above.
				matrixRule.AddAction(new RunFlowRuleAction(actionFlowId), "row", "column");
				ConfigurationStorageService.Instance.SaveWithConfigurationData(system, new ElementRegistration
				{
					EntityFolderID = folder,
					ComponentRegistrationId = id,
					ElementAttribute = new[] { ElementType.MatrixRule },
					EntityName = matrixRule.Name
				}, ObjectGraphSerializer.Serialize(matrixRule));

				// Polls every 250 ms for up to 30 seconds until any usage appears, counting a null
				// result as none; the body is empty because the condition does the work. On
				// timeout the assertions below report the missing usage.
				for (DateTime until = DateTime.Now.AddSeconds(30); DateTime.Now < until && (ConfigurationStorageService.Instance.GetElementUsages(system, id) ?? new ElementRegistrationUsage[0]).Length == 0; Thread.Sleep(250))
				{
				}
				// Export entities are gathered once, after the wait.
				IORMEntity[] exported = ConfigurationStorageService.GetInternal(system, id).GetExportEntities(new IORMEntity[0]);
				foreach (string flowId in new[] { leftFlowId, actionFlowId })
				{
					// Both the left flow and the action flow must appear as usages and among the
					// exported entities; a null usage list again counts as empty.
					Assert.Contains(ConfigurationStorageService.Instance.GetElementUsages(system, id) ?? new ElementRegistrationUsage[0], u => u.UsesId == flowId);
					Assert.Contains(exported, e => e.GetPrimaryKeyValue() == flowId);
				}
			}
		}
	}
}
