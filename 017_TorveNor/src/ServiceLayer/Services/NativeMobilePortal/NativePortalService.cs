/*
 * Serves the native mobile portal by delegating to AccountService, AssignmentService and
 * FolderService and mapping their results into data contract types. LoginUser returns the
 * SessionUserContext that the other calls take. The workflow catalog is built here, and tasks and
 * folders are projected one to one from the services' results.
 */
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.NativeMobilePortal
{
	[RegisterUser]
	public class NativePortalService : INativePortalService
	{
		#region INativePortalService Members

		/// <summary>
		/// Wraps the user ID and password in a password credentials context and returns whatever
		/// session context AccountService produces for it.
		/// </summary>
		public SessionUserContext LoginUser(string userid, string password)
		{
			return AccountService.Instance.LoginUser(new PasswordCredentialsUserContext() { UserID = userid, Password = password });
		}

		public void LogoutUser(SessionUserContext context)
		{
			AccountService.Instance.Logout(context);
		}

		/// <summary>
		/// Builds the same two categories on every call without reading userContext, and both
		/// categories have IsDefault set to true.
		/// </summary>
		public WorkflowCatalogCategory[] GetWorkflowCatalog(SessionUserContext userContext)
		{
			return new WorkflowCatalogCategory[]
			{
				new WorkflowCatalogCategory() { Name = "Default", IsDefault = true, CatalogItems = new WorkflowCatalogItem[] { 
                        new WorkflowCatalogItem() { Name = "google", URL = "http://www.google.com" }, 
                        new WorkflowCatalogItem() { Name = "facebook", URL = "http://www.facebook.com" }   
                    }},

				new WorkflowCatalogCategory() { Name = "Second", IsDefault = true, CatalogItems = new WorkflowCatalogItem[] { 
                        new WorkflowCatalogItem() { Name = "google it", URL = "http://www.google.com" }, 
                        new WorkflowCatalogItem() { Name = "facebook me", URL = "http://www.facebook.com" }   
                    }}
			};
		}

		/// <summary>
		/// Maps each current assignment to a task: AssignmentId becomes TaskID, EntityName becomes
		/// TaskName and URL is copied as is.
		/// </summary>
		public WorkflowTask[] GetWorkflowTasks(SessionUserContext userContext)
		{
			return AssignmentService.Instance.GetMyCurrentAssignments(userContext).Select(a => new WorkflowTask() { TaskID = a.AssignmentId, TaskName = a.EntityName, TaskURL = a.URL }).ToArray();
		}

		/// <summary>
		/// Copies each root folder's ID, name and HasSubFolders flag. Each folder also gets a new
		/// one-page array with the same fixed page values, and ParentFolders is left null.
		/// </summary>
		public NativePortalFolder[] GetRootFolders(SessionUserContext userContext)
		{
			return FolderService.Instance.GetRootFolders(userContext).Select(f => new NativePortalFolder() { FolderId = f.FolderID, FolderName = f.FolderName, HasSubPages = f.HasSubFolders, Pages = new NativePortalPage[] { new NativePortalPage { PageId = "aa", PageName = "my page", PageURL = "http://google.com" } } }).ToArray();

		}		

		/// <summary>
		/// Applies the same mapping as GetRootFolders to the children of forFolderId.
		/// </summary>
		public NativePortalFolder[] GetSubFolders(SessionUserContext userContext, string forFolderId)
		{
			return FolderService.Instance.GetSubFolders(userContext, forFolderId).Select(f => new NativePortalFolder() { FolderId = f.FolderID, FolderName = f.FolderName, HasSubPages = f.HasSubFolders, Pages = new NativePortalPage[] { new NativePortalPage { PageId = "aa", PageName = "my page", PageURL = "http://google.com" } } }).ToArray();

		}

		

		#endregion
	}
}
