using System;
using System.Threading;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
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
	public class RuleDependencyTests
	{
		private readonly ServerFixture server;

		public RuleDependencyTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// The flow a saved rule's action runs is stored as its dependency (by the job the save queues)
		/// and is exported with it.
		/// </summary>
		[Fact]
		public void ARulesActionFlowIsItsDependencyAndExportedWithIt()
		{
			Assert.Null(server.Failure);
			SystemUserContext system = new SystemUserContext();
			using (UserContextHolder.Register(system))
			{
				string folder = FolderService.Instance.CreateSubFolder(system, SequentialGuid.NewGuid().ToString(), "Rule Dependency Test " + Guid.NewGuid(), null, "COMPONENTS FOLDER");
				string actionFlowId = ConfigurationStorageService.Instance.CreateFlowWithId(system, SequentialGuid.NewGuid().ToString(), folder, "Action");
				Rule rule = new Rule { Id = SequentialGuid.NewGuid().ToString(), Name = "Dependency Test Rule", AllowActions = true };
				rule.AddRunFlowActionWithFlow(rule.GetRootStep().Id, RuleOutputPath.True, actionFlowId);
				string id = ConfigurationStorageService.Instance.CreateRuleWithId(system, rule.Id, folder, rule.Name);
				ConfigurationStorageService.Instance.SaveWithHistory(system, ConfigurationStorageService.Instance.GetByID(system, id), ObjectGraphSerializer.Serialize(rule), null, null);

				for (DateTime until = DateTime.Now.AddSeconds(30); DateTime.Now < until && (ConfigurationStorageService.Instance.GetElementUsages(system, id) ?? new ElementRegistrationUsage[0]).Length == 0; Thread.Sleep(250))
				{
				}
				Assert.Contains(ConfigurationStorageService.Instance.GetElementUsages(system, id) ?? new ElementRegistrationUsage[0], u => u.UsesId == actionFlowId);
				Assert.Contains(ConfigurationStorageService.GetInternal(system, id).GetExportEntities(new IORMEntity[0]), e => e.GetPrimaryKeyValue() == actionFlowId);
			}
		}

		/// <summary>
		/// An action that reports no usages (null) adds none, and the rule's other actions still
		/// give their flows as its dependencies.
		/// </summary>
		[Fact]
		public void AnActionWithoutUsagesLeavesTheRulesOtherDependencies()
		{
			Assert.Null(server.Failure);
			Rule rule = new Rule { Name = "Dependency Test Rule", AllowActions = true, Source = new ElementRegistration() };
			rule.AddRunFlowActionWithFlow(rule.GetRootStep().Id, RuleOutputPath.True, "Action Flow");
			rule.GetRootStep().NegativeActions = new IRuleAction[] { new ActionWithoutUsages() };
			Assert.Contains(rule.GetElementUsages(), u => u.ToEntityId == "Action Flow");
		}

		private class ActionWithoutUsages : RunFlowRuleAction, IElementLinkProvider
		{
			public new ElementUsageData[] GetElementUsages()
			{
				return null;
			}
		}
	}
}
