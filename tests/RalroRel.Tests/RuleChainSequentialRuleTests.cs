using System;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.RuleChaining;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Xunit;

namespace RalroRel.Tests
{
	[Collection("Server")]
	public class RuleChainSequentialRuleTests
	{
		private readonly ServerFixture server;

		public RuleChainSequentialRuleTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// A rule chain's sequential rule step makes its rule on first use: a flow of the rule chain
		/// sequential rule behavior in the chain's folder, under the id of the chain and the step,
		/// which the step takes along when the chain is copied.
		/// </summary>
		[Fact]
		public void TheStepMakesItsSequentialRule()
		{
			Assert.Null(server.Failure);
			SystemUserContext system = new SystemUserContext();
			using (UserContextHolder.Register(system))
			{
				string folder = FolderService.Instance.CreateSubFolder(system, SequentialGuid.NewGuid().ToString(), "Rule Chain Test " + Guid.NewGuid(), null, "COMPONENTS FOLDER");
				Flow chain = new Flow("Chain");
				chain.SetFlowBehaviorType(typeof(RuleChainingFlowBehavior));
				string chainId = ConfigurationStorageService.Instance.CreateFlowWithId(system, SequentialGuid.NewGuid().ToString(), folder, chain.Name);
				ConfigurationStorageService.Instance.SaveWithConfigurationData(system, ConfigurationStorageService.GetInternal(system, chainId), ObjectGraphSerializer.Serialize(chain));
				chain = FlowEngine.LoadFlowByID(chainId, false, false);

				RuleChainBaseSequentialRuleStep step = new RuleChainBaseSequentialRuleStep();
				FlowStep flowStep = new FlowStep { WrappedStep = step, Name = "Decide" };
				chain.AddStep(flowStep);

				Assert.Equal(RuleChainBaseSequentialRuleStep.BuildSequentialRuleId(chainId, flowStep.FlowStepId), step.RuleId);
				ElementRegistration rule = new ORM<ElementRegistration>().Fetch(step.RuleId);
				Assert.Equal(folder, rule.EntityFolderID);
				Assert.IsType<RuleChainSequentialRule>(FlowEngine.LoadFlowByID(step.RuleId, false, false).GetFlowBehavior());
				Assert.Contains(rule, step.GetEntitiesToCloneOnCopy());
			}
		}
	}
}
