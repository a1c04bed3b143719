using System;
using System.Linq;
using Decisions.FlowSets;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.Flow.Service;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Xunit;

namespace RalroRel.Tests
{
	[Collection("Server")]
	public class NewRuleSetDataTests
	{
		private readonly ServerFixture server;

		public NewRuleSetDataTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// A rule set made by a project folder's "New Rule/Flow Set" action holds its rule set data,
		/// stored, as the rule set designer reads it (RuleSetMappingContextHandler).
		/// </summary>
		[Fact]
		public void ANewRuleSetHoldsItsRuleSetData()
		{
			Assert.Null(server.Failure);
			SystemUserContext system = new SystemUserContext();
			using (UserContextHolder.Register(system))
			{
				string project = FolderService.Instance.CreateSubFolder(system, SequentialGuid.NewGuid().ToString(), "Rule Set Data Test " + Guid.NewGuid(), typeof(DesignerProjectFolder).FullName, "COMPONENTS FOLDER");
				try
				{
					Folder folder = FolderService.Instance.GetByID(system, project);
					GetStringAction newRuleSet = EntityActionFactoriesHolder.GetInstance().GetAll(typeof(Folder))
						.SelectMany(f => f.GetActions(system, null, folder, project)).OfType<GetStringAction>().Single(a => a.Name == "New Rule/Flow Set");
					newRuleSet.Process(system, project, "New Rule Set");

					new DynamicORM().ClearCache(typeof(Folder));
					new DynamicORM().ClearCache(typeof(FlowSetTemplateFolderData));
					string ruleSet = FolderService.Instance.GetFolderByParentIDAndName(system, project, "New Rule Set").FolderID;
					Assert.IsType<FlowSetTemplateFolderData>(new RuleSetMappingContextHandler().GetFromContext(new MappingContext { ElementId = ruleSet }));
				}
				finally
				{
					FolderService.Instance.DeleteFolder(system, project, false);
				}
			}
		}

		/// <summary>
		/// The new-item menu for rule elements (as the portal asks ConfigurationStorageService for it)
		/// lists the rule set creation option once.
		/// </summary>
		[Fact]
		public void TheRuleMenuListsTheRuleSetOnce()
		{
			Assert.Null(server.Failure);
			SystemUserContext system = new SystemUserContext();
			using (UserContextHolder.Register(system))
			{
				IConfigurationStorageService storage = ConfigurationStorageService.Instance;
				string rule = ElementType.Rule.ToString();
				Assert.Single(storage.GetNewRegistrationCategories(system, "COMPONENTS FOLDER", rule)
					.SelectMany(f => storage.GetNewRegistrationItems(system, "COMPONENTS FOLDER", rule, f.Name)), i => i.Id == FlowSetInitializer.NEW_REGISTRATION_RULESET_ID);
			}
		}
	}
}
