/*
 * Builds download contexts for repository folders and resolves them back to download file paths.
 * It also walks the folder tree to find branch folders and looks up, checks or deletes the copies
 * of a repository resource held in different branches. Each entry point fetches a Folder through
 * ORM<Folder> and branches on the type of its extension data (module, branch or resource). A
 * Get...ContextId call must come first: it wraps a context object in a ReflectionContextProvider
 * and registers it under a new id. That id is later passed to GetDownloadFilePathFromContext,
 * which asks the wrapped object for its path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.Design.Report.Service.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace Decisions.DesignerRepository.Actions
{
	/// <summary>
	/// Provides registration and static access point for the Actions for the repository UI layer
	/// </summary>
	[AutoRegisterService("DesignerRepositoryActionsService", typeof(IDesignerRepositoryActionsService))]
	public class DesignerRepositoryActionsService : IDesignerRepositoryActionsService
	{
		/// <summary>
		/// Provides static access point to the methods implemented by the class.
		/// </summary>
		/// <value>Reference to the interface IDesignerRepositoryActionsService</value>
		public static IDesignerRepositoryActionsService Instance
		{
			// Registers a new instance only when no IDesignerRepositoryActionsService is held yet.
			// It then returns whatever ServicesHolder holds, so an implementation registered
			// elsewhere is returned in place of this class.
			get
			{
				if (!ServicesHolder.ContainsService(typeof(IDesignerRepositoryActionsService)))
				{
					ServicesHolder.RegisterService(typeof(IDesignerRepositoryActionsService), new DesignerRepositoryActionsService());
				}
				return ServicesHolder.GetService<IDesignerRepositoryActionsService>();
			}
		}

      /// <summary>
      /// This method returns the context id for the Download Object Context.
      /// The <paramref name="objectFolderId"/> is used to determine the type of context.
      /// </summary>
      [UserCheck]
      public string GetDownloadObjectContextId(AbstractUserContext userContext, string objectFolderId)
      {
         ORM<Folder> ormFolder = new ORM<Folder>();
         AbstractEntityExtensionData extensionData = ormFolder.Fetch(objectFolderId, false).ExtensionData;

         // Each call gets a fresh GUID as its id, so contexts from separate calls never share a
         // key; any provider already registered under that id is removed before the new one is
         // added.
         string contextId = Guid.NewGuid().ToString();

         if (ContextProviderRegistration.IsRegistered(contextId))
         {
            ContextProviderRegistration.UnregisterProvider(contextId);
         }

         object context = null;

         // Only module folders get a download context here; branch and resource folders are
         // handled by the by-date and by-revision variants.
         if (extensionData is RepositoryModule)
         {
            context = new DownloadModuleContext(objectFolderId);
         }

         // A folder that is not a module returns null instead of an id, so callers must check for
         // null before using the result.
         if (context == null)
         {
            return null;
         }

         // The context object is wrapped in a reflection provider so its public properties can be
         // read and set by name; the returned value is whatever RegisterContext gives back for the
         // new id.
         ReflectionContextProvider propertyContext = new ReflectionContextProvider(context);

         return ContextProviderRegistration.RegisterContext(contextId, propertyContext);
      }

      /// <summary>
      /// This method returns the context id for the Download Object of Date Context.
      /// The <paramref name="objectFolderId"/> is used to determine the type of context.
      /// </summary>
      [UserCheck]
      public string GetDownloadObjectByDateContextId(AbstractUserContext userContext, string objectFolderId)
      {
         ORM<Folder> ormFolder = new ORM<Folder>();
         AbstractEntityExtensionData extensionData = ormFolder.Fetch(objectFolderId, false).ExtensionData;

         string contextId = Guid.NewGuid().ToString();

         if (ContextProviderRegistration.IsRegistered(contextId))
         {
            ContextProviderRegistration.UnregisterProvider(contextId);
         }

         object context = null;

         // The folder's extension type picks the context class: a module gives
         // ModuleOfDateContext, a branch gives DownloadBranchOfDateContext, and a resource gives
         // DownloadResourceOfDateContext.
         if (extensionData is RepositoryModule)
         {
            context = new ModuleOfDateContext(objectFolderId);
         }
         else if (extensionData is RepositoryBranch)
         {
            context = new DownloadBranchOfDateContext(objectFolderId);
         }
         else if (extensionData is RepositoryResource)
         {
            context = new DownloadResourceOfDateContext(objectFolderId);
         }
         // Any other extension type leaves context null, so nothing is registered and null is
         // returned.
         if (context == null)
         {
            return null;
         }

         ReflectionContextProvider propertyContext = new ReflectionContextProvider(context);

         return ContextProviderRegistration.RegisterContext(contextId, propertyContext);
      }

      /// <summary>
      /// This method returns the context id for the Download Object of Revision Context.
      /// The <paramref name="objectFolderId"/> is used to determine the type of context.
      /// </summary>
      [UserCheck]
      public string GetDownloadObjectByRevisionContextId(AbstractUserContext userContext, string objectFolderId)
      {
         ORM<Folder> ormFolder = new ORM<Folder>();
         AbstractEntityExtensionData extensionData = ormFolder.Fetch(objectFolderId, false).ExtensionData;

         string contextId = Guid.NewGuid().ToString();

         if (ContextProviderRegistration.IsRegistered(contextId))
         {
            ContextProviderRegistration.UnregisterProvider(contextId);
         }

         object context = null;

         // This is the same dispatch as the by-date variant, but each branch builds the matching
         // revision context instead.
         if (extensionData is RepositoryModule)
         {
            context = new ModuleOfRevisionContext(objectFolderId);
         }
         else if (extensionData is RepositoryBranch)
         {
            context = new DownloadBranchOfRevisionContext(objectFolderId);
         }
         else if (extensionData is RepositoryResource)
         {
            context = new DownloadResourceOfRevisionContext(objectFolderId);
         }
         if (context == null)
         {
            return null;
         }

         ReflectionContextProvider propertyContext = new ReflectionContextProvider(context);

         return ContextProviderRegistration.RegisterContext(contextId, propertyContext);
      }

      /// <summary>
      /// This methods returns the virtual file path from the given context ID.
      /// The context must be registered prior to using this method.
      /// </summary>
      [UserCheck]
      public string GetDownloadFilePathFromContext(AbstractUserContext userContext, string contextId)
      {
         // The context must already be registered by one of the Get...ContextId methods.
         ReflectionContextProvider propertyContext = ContextProviderRegistration.Get(contextId, true, true, false) as ReflectionContextProvider;
         if (propertyContext == null)
         {
            // An id that is unknown, or that does not hold a ReflectionContextProvider, is an
            // error rather than a null result.
            throw new LoggedException("Reflection Context provider not found with Id: " + contextId);
         }

         IDownloadContext downloadContext = propertyContext.Target as IDownloadContext;
         // A registered object that does not implement IDownloadContext yields null, so no
         // download is started.
         if (downloadContext == null)
         {
            return null;
         }

         return downloadContext.GetDownloadFilePath();
      }

	   /// <summary>
	   /// Builds the path of a folder relative to its nearest enclosing branch folder by walking up
	   /// through the parents. The branch's own name is not included, and an empty string is
	   /// returned when folderId is empty or when no branch folder lies above the folder.
	   /// </summary>
	   [UserCheck]
	   public string GetResourcePathByFacadeFolder(AbstractUserContext userContext, string folderId, int? maxLengt = default(int?))
	   {
	      if (string.IsNullOrEmpty(folderId))
	      {
	         return String.Empty;
	      }
         ORM<Folder> ormFolder = new ORM<Folder>();
         Folder currentFolder = ormFolder.Fetch(folderId, false);

         List<string> nameParts = new List<string>();
         while (currentFolder != null)
         {
            if (currentFolder.GetFolderBehavior() is BranchFolderBehavior)
            {
               break;
            }
            // Each name has "[Source Folder]" removed and trailing spaces trimmed, so "Forms
            // [Source Folder]" becomes "Forms".
            nameParts.Add(currentFolder.EntityName.Replace("[Source Folder]", "").TrimEnd());
            currentFolder = currentFolder.GetFolder();
         }

         // The walk ran past the root without meeting a branch folder, so the folder is not inside
         // a branch.
         if (currentFolder == null)
         {
            return String.Empty;
         }
         // Names were collected from the leaf upward. For a branch > "Forms [Source Folder]" >
         // "Login" chain they arrive as [Login, Forms], and after reversing they join as
         // "Forms/Login".
         nameParts.Reverse();
         string rtn = String.Join("/", nameParts.ToArray());
         // A null or zero maxLengt returns the full path; any other value passes it to
         // CreateShortVariableName with that length.
         if(maxLengt.HasValue && maxLengt.Value != 0)
         {
            return StringUtils.CreateShortVariableName(rtn, maxLengt.Value, 30, 10, false);
         }
         return rtn;
      }
      /// <summary>
      /// Uses the same upward walk as GetResourcePathByFacadeFolder but returns the id of the
      /// branch folder it stops at. The result is the input folder's own id if that folder is a
      /// branch, and an empty string if no branch lies above it.
      /// </summary>
      [UserCheck]
      public string GetBranchFolderIdByFacadeFolder(AbstractUserContext userContext, string folderId)
      {
         if (string.IsNullOrEmpty(folderId))
         {
            return String.Empty;
         }
         ORM<Folder> ormFolder = new ORM<Folder>();
         Folder currentFolder = ormFolder.Fetch(folderId, false);
         while (currentFolder != null)
         {
            if (currentFolder.GetFolderBehavior() is BranchFolderBehavior)
            {
               break;
            }
            currentFolder = currentFolder.GetFolder();
         }

         if (currentFolder != null)
         {
            return currentFolder.FolderID;
         }
         return String.Empty;
      }
      /// <summary>
      /// Unlike the upward walk, a non-branch folder is resolved by looking among its own Folder
      /// entities that carry RepositoryBranch extension data.
      /// </summary>
      public string GetBranchFolderIdByFolder(AbstractUserContext userContext, string folderId)
      {
         if (string.IsNullOrEmpty(folderId))
         {
            return String.Empty;
         }
         ORM<Folder> ormFolder = new ORM<Folder>();
         Folder currentFolder = ormFolder.Fetch(folderId, false);

         if (currentFolder.GetFolderBehavior() is BranchFolderBehavior)
            return folderId;

         // Only a branch named exactly "Trunk" is accepted; the first match is used.
         var trunkRepositoryBranch = currentFolder.GetEntitiesOfTypeWithExtension<Folder, RepositoryBranch>().FirstOrDefault(br => br.EntityName == "Trunk");
         if (trunkRepositoryBranch == null) // probably doesn't exist
         {
            // Callers get null here, but an empty string when folderId itself is empty.
            return null;
         }
         return trunkRepositoryBranch.FolderID;
      }
      /// <summary>
      /// Returns the name of the folder containing each stored copy of the resource. The copies are
      /// all RepositoryResource records sharing this resource's Id.
      /// </summary>
      public string[] FindResourceInBranches(AbstractUserContext context, string resourceFolderId)
      {
         List<string> branchNames = new List<string>();

         ORM<Folder> ormFolder = new ORM<Folder>();
         Folder resourceFolder = ormFolder.Fetch(resourceFolderId, false);
         if (resourceFolder != null)
         {
            RepositoryResource repositoryResource = resourceFolder.ExtensionData as RepositoryResource;
            if (repositoryResource != null)
            {
               ORM<RepositoryResource> ormResource = new ORM<RepositoryResource>();
               // Each matching record's entity folder is found, its parent is fetched through
               // EntityFolderID, and that parent's EntityName is the name reported for that copy.
               branchNames = ormResource.Fetch(new WhereCondition[] {new FieldWhereCondition("id", QueryMatchType.Equals, repositoryResource.Id) { FieldConverter = new KeyFieldConverter() } }).Select(r => ormFolder.Fetch(r.GetEntity<Folder>().EntityFolderID, false).EntityName).ToList();
            } else
            {
               // A folder that exists but is not a repository resource, or a folder that cannot be
               // fetched, raises a BusinessRuleException instead of returning an empty array.
               throw new BusinessRuleException(String.Format("Invalid resource ID {0}", resourceFolder.GetExtensionId()));
            }
         }
         else
         {
            throw new BusinessRuleException(String.Format("Invalid resource folder ID {0}", resourceFolderId));
         }
         return branchNames.ToArray();
      }
      /// <summary>
      /// Returns true only when the resource's CurrentResourceState is Deleted; a missing or
      /// non-resource folder throws, as in FindResourceInBranches.
      /// </summary>
      public bool IsResourceDeleted(AbstractUserContext context, string resourceFolderId)
      {
         bool deleted = false;

         ORM<Folder> ormFolder = new ORM<Folder>();
         Folder resourceFolder = ormFolder.Fetch(resourceFolderId, false);
         if (resourceFolder != null)
         {
            RepositoryResource repositoryResource = resourceFolder.ExtensionData as RepositoryResource;
            if (repositoryResource != null)
            {
               deleted = (repositoryResource.CurrentResourceState == ResourceState.Deleted);
            }
            else
            {
               throw new BusinessRuleException(String.Format("Invalid resource ID {0}", resourceFolder.GetExtensionId()));
            }
         }
         else
         {
            throw new BusinessRuleException(String.Format("Invalid resource folder ID {0}", resourceFolderId));
         }

         return deleted;
      }
      /// <summary>
      /// Finds the same copies as FindResourceInBranches and deletes every copy whose containing
      /// folder name appears in branchNames.
      /// </summary>
      public void DeleteResourceFromBranches(AbstractUserContext context, string resourceFolderId, string[] branchNames)
      {
         ORM<Folder> ormFolder = new ORM<Folder>();
         Folder resourceFolder = ormFolder.Fetch(resourceFolderId, false);
         if (resourceFolder != null)
         {
            RepositoryResource repositoryResource = resourceFolder.ExtensionData as RepositoryResource;
            if (repositoryResource != null)
            {
               ORM<RepositoryResource> ormResource = new ORM<RepositoryResource>();
               RepositoryResource[] resourceList = ormResource.Fetch(new WhereCondition[] { new FieldWhereCondition("id", QueryMatchType.Equals, repositoryResource.Id) { FieldConverter = new KeyFieldConverter() } });
               foreach (var resource in resourceList)
               {
                  Folder entityFolder = resource.GetEntity<Folder>();
                  Folder branchFolder = ormFolder.Fetch(entityFolder.EntityFolderID, false);
                  // Names are matched with exact, case-sensitive string equality, and copies whose
                  // containing folder cannot be fetched are skipped.
                  if (branchFolder != null && branchNames.Contains(branchFolder.EntityName))
                  {
                     // The copy's whole entity folder is removed together with its contents, not
                     // just the resource record.
                     FolderService.Instance.DeleteFolderWithContent(context, entityFolder.FolderID);
                  }
               }
            }
            else
            {
               throw new BusinessRuleException(String.Format("Invalid resource ID {0}", resourceFolder.GetExtensionId()));
            }
         }
         else
         {
            throw new BusinessRuleException(String.Format("Invalid resource folder ID {0}", resourceFolderId));
         }
      }
      public void DeleteRepositoryResourceAtRevision(AbstractUserContext context, string resourceFolderId)
      {
         ORM<Folder> ormFolder = new ORM<Folder>();
         Folder resourceFolder = ormFolder.Fetch(resourceFolderId, false);
         if (resourceFolder != null)
         {
            RepositoryResource repositoryResource = resourceFolder.ExtensionData as RepositoryResource;
            if (repositoryResource != null)
            {
               // Deletion is handed to the resource itself after the same folder and extension
               // checks used by the other resource methods.
               repositoryResource.DeleteResource(context, resourceFolderId);
            }
            else
            {
               throw new BusinessRuleException(String.Format("Invalid resource ID {0}", resourceFolder.GetExtensionId()));
            }
         }
         else
         {
            throw new BusinessRuleException(String.Format("Invalid resource folder ID {0}", resourceFolderId));
         }
      }
   }
}
