/*
 * Checks, against the shared running server, that a set created under a rule set template folder
 * has its set data stored. The test builds a throwaway project folder and a template folder under
 * it marked as parameterized. It adds a set through AddFlowSetFolderData, then reads the set back
 * by name and asks RuleSetUtility for its folder data. The project is deleted whether or not the
 * assertions pass.
 */
using System;
using Decisions.FlowSets;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.Flow.RuleSet;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Xunit;

namespace RalroRel.Tests
{
	[Collection("Server")]
	public class FlowSetFolderDataTests
	{
		private readonly ServerFixture server;

		public FlowSetFolderDataTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// A set made by a rule set template's "Create [set type]" action (AddFlowSetFolderData) holds
		/// its set data, stored, which the set's behavior syncs when its actions are listed.
		/// </summary>
		[Fact]
		public void ACreatedSetHoldsItsSetData()
		{
			// Stops the test at once if the shared server fixture recorded a failure.
			Assert.Null(server.Failure);
			SystemUserContext system = new SystemUserContext();
			using (UserContextHolder.Register(system))
			{
				string project = FolderService.Instance.CreateSubFolder(system, SequentialGuid.NewGuid().ToString(), "Set Data Test " + Guid.NewGuid(), typeof(DesignerProjectFolder).FullName, "COMPONENTS FOLDER");
				try
				{
					string template = FolderService.Instance.CreateSubFolder(system, Guid.NewGuid().ToString(), "Template", typeof(FlowSetTemplateFolderBehavior).FullName, project);
					Folder folder = FolderService.Instance.GetByID(system, template);
					// Saved before the set is added, so the template is stored as parameterized
					// when AddFlowSetFolderData runs.
					folder.ExtensionData = new FlowSetTemplateFolderData { FlowSetType = FlowSetTemplateType.Parameterized };
					FolderService.Instance.Save(system, folder);

					new AddFlowSetFolderData(template, "Instance") { Name = "Set" }.AddFolderFromData();

					// Both caches are cleared so the lookup below reads the folder and its data
					// from storage rather than from objects cached during the add.
					new DynamicORM().ClearCache(typeof(Folder));
					new DynamicORM().ClearCache(typeof(FlowSetFolderData));
					string set = FolderService.Instance.GetFolderByParentIDAndName(system, template, "Set").FolderID;
					// Syncing first matches what the set's behavior does when its actions are
					// listed; the assertion then checks that the stored data survives that sync.
					FlowSetFolderData.SyncFlowData(set);
					Assert.IsType<FlowSetFolderData>(RuleSetUtility.GetForFolder(set));
				}
				finally
				{
					// Runs even when an assertion fails, so repeated runs against the shared
					// server do not leave test folders behind.
					FolderService.Instance.DeleteFolder(system, project, false);
				}
			}
		}
	}
}
