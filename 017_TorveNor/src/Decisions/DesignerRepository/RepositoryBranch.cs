/*
 * Attaches repository-branch data to a folder whose parent folder carries the RepositoryModule
 * extension naming the project. GetEntityActions builds the branch menu: create branch, tag and
 * resource; download as a zip or through flows; rollback and merge flows; the base navigation and
 * permission actions; and, except for Trunk, a delete. Branch creation, download and merge read
 * the module name from the parent folder and the branch name from the folder's EntityName.
 * AvailableBranches queries the repository service every time the actions are built, and an empty
 * result hides the merge action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Decisions.DesignerRepository.Actions;
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.FileReference;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace Decisions.DesignerRepository
{
	/// <summary>
	/// Extension data for Folder entities, so GetEntity&lt;Folder&gt;() is the branch folder and
	/// EntityId is its ID, which AvailableBranches fetches as the branch folder.
	/// </summary>
	[TorveNor.Data.ORMapper.ExtensionForType(typeof(Folder))]
	public class RepositoryBranch : AbstractEntityExtensionData
	{
		/// <summary>
		/// Persisted through the ORM as a key field and exposed unchanged by InitialRevisionId.
		/// </summary>
		[ORMField(typeof(KeyFieldConverter))]
		string initialRevisionId;

        public override BaseActionType[] GetEntityActions(BaseActionType[] proposedActions, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();

			// Create Branch asks for a required name and passes it to CreateBranch, which branches
			// from this folder's branch; the tree and the owning folder refresh afterwards.
			actions.Add(new GetStringAction( "Create Branch", "Create a new branch from this branch", "", CreateBranch, "Create Branch", "Branch Name", null, GetTextType.RequiredText)
            {
                Order = 3,
                AllowGroupActions = false,
                OkActionName = "SAVE",
                CancelActionName = null,
                RefreshScope = ActionRefreshScope.TreeAndOwningFolder,
                DisplayType = ActionDisplayType.Primary ,
            }
			);

		  actions.Add(new EditObjectAction(typeof(CreateTagContext), "Create Tag", "Create a new tag", "Create Tag",
				new CreateTagContext(this), null, (context, o) =>
			   {
				   var m = o as CreateTagContext;
				   if (m != null)
				   {
					   m.Create();
				   }
			   })
		   {
			   Order = 2,
			   OkActionName = "CREATE TAG",
			   CancelActionName = null,
			   DisplayType = ActionDisplayType.Primary,
		   });

            // The resource context is built with this branch folder's ID.
            actions.Add(new EditObjectAction(typeof(UpdateResourceContext), "Create or Update Resource", "Create or Update Resource", "Create or Update Resource",
								  new UpdateResourceContext(GetEntity<Folder>().FolderID), null, (context, o) =>
								   {
									   var m = o as UpdateResourceContext;
									   if (m != null)
									   {
										   m.Update();
									   }
								   })
			{
								  Order = 1,
								  RefreshScope = ActionRefreshScope.OwningFolder,
								  OkActionName = "DONE",
								  CancelActionName = null,
								  DisplayType = ActionDisplayType.Primary,
							  }
            );

			// The download is produced by GetFileForBranch and offered with a zip extension.
			actions.Add(new DownloadFileAction(
			"Download",
			"Downloads the branch",
			"Download",
			GetFileForBranch,
			new FileInfoData { FileExtension = "zip" },
			true)
            {
				AllowGroupActions = false,
				Order = 1,
				DisplayType = ActionDisplayType.Secondary
			});
			
			// Both download flows receive only this folder's ID, as objectFolderId.
			actions.Add(new RunFlowWithDataAction(
				"Download as of Date",
				"Download Branch of Date",
				"Download",
				"513738f3-caaf-422b-9919-aaf1c8320459",
				new DataPair[] {new DataPair("objectFolderId", EntityId)},
				false) 
			{
				Order = 2,
				DisplayType = ActionDisplayType.Secondary
			});

			actions.Add(new RunFlowWithDataAction(
				"Download Specific Revision",
				"Download Branch of Revision",
				"Download",
				"4603783a-c27f-43b7-8df2-32a99c07edf5",
				new DataPair[] {new DataPair("objectFolderId", EntityId)},
				false) 
			{
				Order = 3,
				DisplayType = ActionDisplayType.Secondary
			});

				// The rollback and merge flows read ModuleName directly from the parent folder's
				// RepositoryModule extension, so that extension must exist there. Each flow also
				// gets the branch name and the server session info.
				actions.Add(new RunFlowWithDataAction(
					"Rollback Project to Date",
					"Rollback project to date",
					"Rollback",
					"17fabf9a-5df8-11e5-bf29-d850e6bbcdbe",
					
					new DataPair[] 
					{
						new DataPair("moduleName",GetEntity<Folder>().GetFolder().GetExtensionData<RepositoryModule>().ModuleName),
						new DataPair("branchName",GetEntity<Folder>().EntityName),
						new DataPair("sessionInfo", RepositoryHelper.GetServerSessionInfo())
					},
					false) 
				{
					RefreshScope= ActionRefreshScope.OwningFolder,
					DisplayType=ActionDisplayType.Secondary
				});


				actions.Add(new RunFlowWithDataAction(
					"Rollback Project to Revision",
					"Rollback project to revision",
					"Rollback",
					"59ff2044-f076-46ef-88bd-c545e9df5329",
					
					new DataPair[] 
					{
						new DataPair("moduleName",GetEntity<Folder>().GetFolder().GetExtensionData<RepositoryModule>().ModuleName),
						new DataPair("branchName",GetEntity<Folder>().EntityName),
						new DataPair("sessionInfo", RepositoryHelper.GetServerSessionInfo())
					},
					false) 
				{
					RefreshScope = ActionRefreshScope.OwningFolder,
					DisplayType=ActionDisplayType.Secondary
				});
				

			// Merge is offered only when AvailableBranches finds at least one branch other than
			// this one.
			if (AvailableBranches().IsNotEmpty())
			actions.Add(new RunFlowWithDataAction(
				"Merge To Branch",
				"Merge resources to another branch",
				"",
				"20a1299d-5783-11e7-9bd4-28f10e26f2c1",
				
				new DataPair[] 
					{
						new DataPair("moduleName",GetEntity<Folder>().GetFolder().GetExtensionData<RepositoryModule>().ModuleName),
						new DataPair("branchName",GetEntity<Folder>().EntityName),
						new DataPair("sessionInfo", RepositoryHelper.GetServerSessionInfo())
					},
				false) 
			{
				RefreshScope = ActionRefreshScope.OwningFolder 
			});

            // Of the proposed actions, only navigation actions and those whose name contains
            // "Permissions" are carried over.
            actions.AddRange(proposedActions.OfType<NavigateToFolderAction>());
            actions.AddRange(proposedActions.Where(a => (a.Name != null && a.Name.Contains("Permissions"))));

			// Trunk cannot be deleted from this menu; other branches get a confirmed delete of the
			// folder and its content.
			if (GetEntity<Folder>().EntityName != "Trunk")
			{
					actions.Add(new YesNoAction("Delete", "Deletes repository branch", FolderService.Instance.DeleteFolderWithContent, "Delete Branch", "Are you sure you want to delete this repository branch?")
					{
						Order = 6,
						RefreshScope = ActionRefreshScope.TreeAndOwningFolder
					});
			}

            return actions.ToArray();
        }

		public override bool IsUserSettable
		{
			get { return false; }
		}

        public string InitialRevisionId
        {
            get { return initialRevisionId; }
            set { initialRevisionId = value; }
        }

		/// <summary>
		/// Resolves the module from the branch folder's parent folder, has RepositoryHelper
		/// download that module's branch resources to a path, and wraps the path as a file
		/// reference. Example: branch folder "Dev" under a module whose RepositoryModule name is
		/// "Sales" downloads module "Sales", branch "Dev".
		/// </summary>
		internal FileReference GetFileForBranch(AbstractUserContext userContext, string branchFolderId)
		{
			var branchFolderOrm = new ORM<Folder>();
			var branchFolder = branchFolderOrm.Fetch(branchFolderId, false, false);
			var moduleFolder = branchFolderOrm.Fetch(branchFolder.EntityFolderID, false, false);

			string path = RepositoryHelper.DownloadResources(userContext, moduleFolder.GetExtensionData<RepositoryModule>().ModuleName, branchFolder.EntityName);

			return FileReferenceSteps.LoadFromPath(path);
		}

		/// <summary>
		/// Creates newBranchName through the repository service from this folder's branch, using
		/// the current user context and the server session info; the module name comes from the
		/// parent folder's RepositoryModule.
		/// </summary>
		internal void CreateBranch(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string entityID, string newBranchName)
		{
			BaseDesignerRepositoryService.Instance.CreateBranch(
				UserContextHolder.GetCurrent(), 
				RepositoryHelper.GetServerSessionInfo(), 
				GetEntity<Folder>().GetFolder().GetExtensionData<RepositoryModule>().ModuleName, 
				GetEntity<Folder>().EntityName, 
				newBranchName);
		}

		/// <summary>
		/// Lists the module's branches except this one, sorted; without RepositoryModule data on
		/// the parent folder the list is empty. Example: branches Trunk, Dev and Alpha, seen from
		/// Dev, give Alpha, Trunk.
		/// </summary>
		internal string[] AvailableBranches()
		{
			string repositoryId = GetEntity<Folder>().EntityFolderID;
			var folderOrm = new ORM<Folder>();
			Folder branchFolder = folderOrm.Fetch(this.EntityId, false, false);
			Folder moduleFolder = folderOrm.Fetch(repositoryId, false, false);

			List<string> branches = (moduleFolder.GetExtensionData<RepositoryModule>() != null) ?
									new List<string>(BaseDesignerRepositoryService.Instance.GetBranches(UserContextHolder.GetCurrent(), moduleFolder.GetExtensionData<RepositoryModule>().ModuleName)) :
									new List<string>();
			// Remove drops only the first entry equal to this branch's name.
			branches.Remove(branchFolder.EntityName);
			branches.Sort();
			return branches.ToArray();
		}
	}
}
