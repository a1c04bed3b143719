/*
 * Creates repository fixtures for tests and tracks each one so Dispose can remove it. The fixtures
 * are a root repository folder under the existing "Unit Tests" folder, modules and branches made
 * through the repository object creator, resources saved as folders carrying RepositoryResource
 * extension data, and resource files saved as documents carrying RepositoryResourceFile data.
 * Every folder is pushed on one stack and every extension record goes into a typed list, because
 * Dispose deletes both the records and the folders. Derived providers call CreateRootFolder from
 * their constructors, and CreateModule passes RepositoryFolderId to the creator.
 */
using System;
using System.Collections.Generic;
using System.Net;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace Decisions.DesignerRepository.UnitTests
{
    class RepositoryTestDataProviderBase : IDisposable
    {
        /// <summary>
        /// Dispose enumerates this stack in pop order, so the newest folders are deleted first:
        /// resource folders before branches, branches before modules, and modules before the root.
        /// </summary>
        protected Stack<Folder> folders = new Stack<Folder>();
        protected List<RepositoryModule> modules = new List<RepositoryModule>();
        protected List<RepositoryBranch> branches = new List<RepositoryBranch>();
        protected List<Document> docs = new List<Document>();
        protected List<RepositoryResource> resources = new List<RepositoryResource>();
        protected List<RepositoryResourceFile> files = new List<RepositoryResourceFile>();
        protected List<RepositoryCheckin> checkins = new List<RepositoryCheckin>();
        protected IRepositoryObjectsCreator repositoryObjectsCreator = RepositoryObjectsCreator.Instance;
		/// <summary>
		/// Derived providers can override this id to build their fixtures under a different root
		/// folder.
		/// </summary>
		public virtual string RepositoryFolderId => "REPOSITORY_FOLDER_TEST";

        /// <summary>
        /// Session details that the derived providers pass to CreateCheckin, taken from the local
        /// host name and the caller IP address.
        /// </summary>
        public virtual SessionClientInfo GetTestSessionInfo() {
            return new SessionClientInfo {
                MachineName = Dns.GetHostName(),
                IpAddress = UserContextHolder.GetCallerIpAddress(),
                PlatformVersionNumber = "7.3.0.67667"
            };
        }

        protected string CreateModule(string moduleName, string revisionId) {
            var module = repositoryObjectsCreator.CreateModule(new SystemUserContext(), moduleName, moduleName, RepositoryFolderId, revisionId);
            // Both the module's extension record and its folder are kept, so that Dispose deletes
            // each of them.
            modules.Add(module.GetExtensionData<RepositoryModule>());
            folders.Push(module);
            return module.FolderID;
        }

        protected string CreateBranch(string branchName, string moduleFolderId, string revisionId) {
            var branch = repositoryObjectsCreator.CreateBranch(new SystemUserContext(), branchName, moduleFolderId, revisionId);
	        branches.Add(branch.GetExtensionData<RepositoryBranch>());
            folders.Push(branch);
            return branch.FolderID;
        }

        protected void CreateRootFolder() {
            var orm = new DynamicORM();
            var userContext = new SystemUserContext();
            var testFolder = FolderService.Instance.GetFolderByPath(userContext, "Unit Tests");
            if (testFolder == null)
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.AssertAlways("Folder 'Unit Tests' not found.");
            // An existing root folder is reused and not pushed, so Dispose leaves it in place.
            // Only a root created here is deleted afterwards.
            var folder = (Folder) orm.Fetch(typeof(Folder), RepositoryFolderId );
            if (folder != null)
                return;
            folder = new Folder(RepositoryFolderId, RepositoryFolderId, testFolder.FolderID) {
                FolderBehaviorType = typeof(RepositoriesFolderBehavior).FullName
            };
            orm.Store(folder);
            folders.Push(folder);
        }

        protected RepositoryResource CreateResource(AbstractUserContext userContext, string resourceName, string branchId, string id, string typeName,
            string initialRevisionId, string lastRevisionId, bool deleted = false)
        {
            // Each resource is a folder named resourceName inside the given branch folder, with
            // the RepositoryResource attached as its extension data.
            var folder = new Folder(resourceName, branchId);
            var resource = new RepositoryResource {InitialRevisionId = initialRevisionId, LastRevisionId = lastRevisionId, Id = id, TypeName = typeName};
	        folder.ExtensionData = resource;
            FolderService.Instance.Save(userContext, folder);
            folders.Push(folder);
            resources.Add(resource);
            return resource;
        }

        protected void CreateResourceFile(AbstractUserContext userContext, string entityName, string resourceId, string revisionId) {
            // Files are documents whose EntityFolderID is the given resource id, so several
            // revisions of one resource share that folder.
            var doc = new Document {EntityName = entityName, EntityFolderID = resourceId, ForceDatabaseStorage = true};
            var resourceFile = new RepositoryResourceFile {RevisionId = revisionId};
	        doc.ExtensionData = resourceFile;
            DocumentService.Instance.Save(userContext, doc);
            docs.Add(doc);
            files.Add(resourceFile);
        }

        /// <summary>
        /// Extension records are deleted before documents and folders. The folder stack runs last,
        /// so the root and module folders go after everything inside them.
        /// </summary>
        public virtual void Dispose() {
            DynamicORM orm = new DynamicORM();
            foreach (var branch in branches)
                orm.Delete(branch, true);
            foreach (var module in modules)
                orm.Delete(module, true);
            foreach (var resource in resources)
                orm.Delete(resource, true);
            foreach (var doc in docs)
                orm.Delete(doc, true);
            foreach (var folder in folders)
                orm.Delete(folder, true);
        }
    }
}
