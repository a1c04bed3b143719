using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace Decisions.DesignerRepository
{
    /// <summary>
    /// Lookups over the repository folder tree: module folders (dotted names are nested module
    /// folders) under the repository folder, branch folders under a module, resource folders and
    /// check-ins under a branch, and one document per stored revision under a resource folder.
    /// </summary>
    public static class RepositoryHelper
    {
        public const string DefaultBranchName = ServiceRepositoryConstants.DEFAULT_BRANCH;
        public const string ID_PREFIX = ServiceRepositoryConstants.REVISION_PREFIX;
        public const string MODULE_LIST_ID = ServiceRepositoryConstants.MODULE_RESOURCE_ID;
        public const string REPOSITORY_LIST_ID = ServiceRepositoryConstants.REPOSITORY_RESOURCE_ID;

        private const string COMPLETED = AbstractRepositoryActivity.STATE_COMPLETED;
        private const string RESOURCE_FILE_EXTENSION = ".decObj";

        #region Modules and branches
        public static RepositoryModule GetModule(string repositoryFolderId, string moduleName)
        {
            return GetModule(repositoryFolderId, moduleName, true);
        }

        /// <summary>
        /// Walks down the module folders by the parts of the dotted module name. Throws when the
        /// name is empty, and, with throwIfNotExists, when no such project exists.
        /// </summary>
        public static RepositoryModule GetModule(string repositoryFolderId, string moduleName, bool throwIfNotExists)
        {
            if (string.IsNullOrEmpty(moduleName))
            {
                throw new ArgumentNullException("moduleName");
            }

            string currentFolderId = repositoryFolderId;
            Folder moduleFolder = null;
            foreach (string part in moduleName.Split('.'))
            {
                moduleFolder = Folder.GetEntitiesInFolderWithExtension<Folder, RepositoryModule>(currentFolderId).FirstOrDefault(fl => fl.EntityName == part);
                if (moduleFolder == null)
                {
                    break;
                }
                currentFolderId = moduleFolder.FolderID;
            }

            if (moduleFolder == null)
            {
                if (throwIfNotExists)
                {
                    throw new LoggedException(string.Format("A project with name {0} does not exist in the repository", moduleName));
                }
                return null;
            }
            return moduleFolder.GetExtensionData<RepositoryModule>();
        }

        /// <summary>
        /// Whether a project of this (dotted) name already has a folder directly under parentFolderId.
        /// </summary>
        public static bool ModuleExistsInRepository(string moduleName, string parentFolderId)
        {
            if (string.IsNullOrEmpty(moduleName))
            {
                return false;
            }
            string folderName = moduleName.Split('.').Last();
            return Folder.GetEntitiesInFolderWithExtension<Folder, RepositoryModule>(parentFolderId).Any(fl => fl.EntityName == folderName);
        }

        public static RepositoryBranch GetBranch(string repositoryFolderId, string moduleName, string branchName)
        {
            if (string.IsNullOrEmpty(branchName))
            {
                throw new ArgumentNullException("branchName");
            }

            Folder branchFolder = GetBranchFolder(GetModule(repositoryFolderId, moduleName), branchName);
            if (branchFolder == null)
            {
                throw new LoggedException(string.Format("A branch with name {0} does not exist in project {1}", branchName, moduleName));
            }
            return branchFolder.GetExtensionData<RepositoryBranch>();
        }

        public static bool BranchExistsInModule(string moduleName, string branchName, string repositoryFolderId)
        {
            RepositoryModule module = GetModule(repositoryFolderId, moduleName, false);
            return module != null && GetBranchFolder(module, branchName) != null;
        }

        private static Folder GetBranchFolder(RepositoryModule module, string branchName)
        {
            return module.GetEntity<Folder>().GetEntitiesOfTypeWithExtension<Folder, RepositoryBranch>().FirstOrDefault(fl => fl.EntityName == branchName);
        }

        /// <summary>
        /// The project whose branch folder holds the check-in.
        /// </summary>
        public static RepositoryModule GetModuleByRevision(RepositoryCheckin checkin)
        {
            Folder branchFolder = checkin.GetFolder();
            Folder moduleFolder = branchFolder?.GetFolder();
            return moduleFolder?.GetExtensionData<RepositoryModule>();
        }
        #endregion

        #region Check-ins
        private static RepositoryCheckin[] GetCompletedCheckins(RepositoryBranch branch)
        {
            return branch.GetEntity<Folder>().GetFolderObjects<RepositoryCheckin>().Where(ch => ch.State == COMPLETED).ToArray();
        }

        /// <summary>
        /// The newest completed check-in (tags included) of the branch, or null.
        /// </summary>
        public static RepositoryCheckin GetLastCheckin(RepositoryBranch branch)
        {
            return GetCompletedCheckins(branch).OrderByDescending(ch => ch.RevisionId, new RevisionComparer()).FirstOrDefault();
        }

        /// <summary>
        /// The newest completed tag of the branch, or null.
        /// </summary>
        public static RepositoryCheckin GetLastTag(RepositoryBranch branch)
        {
            return GetCompletedCheckins(branch).Where(ch => ch.IsTag).OrderByDescending(ch => ch.RevisionId, new RevisionComparer()).FirstOrDefault();
        }

        /// <summary>
        /// The revision of the newest completed check-in made at or before the date; null when
        /// there is none.
        /// </summary>
        public static string GetLastRevisionIdByDate(string repositoryFolderId, string moduleName, string branchName, DateTime date)
        {
            return GetCompletedCheckins(GetBranch(repositoryFolderId, moduleName, branchName))
                .Where(ch => ch.CreatedOnDate <= date)
                .OrderByDescending(ch => ch.RevisionId, new RevisionComparer())
                .Select(ch => ch.RevisionId)
                .FirstOrDefault();
        }

        public static bool IsValidRevision(string repositoryFolderId, string moduleName, string branchName, string revisionId)
        {
            if (string.IsNullOrEmpty(revisionId))
            {
                return false;
            }
            return GetCompletedCheckins(GetBranch(repositoryFolderId, moduleName, branchName)).Any(ch => ch.RevisionId == revisionId);
        }

        /// <summary>
        /// Session info for work the server does on its own behalf.
        /// </summary>
        public static SessionClientInfo GetServerSessionInfo()
        {
            var serverIp = IPVerifier.GetCurrentIps().FirstOrDefault(i => !IPVerifier.IPIsLocalHost(i.ToString()))?.ToString();
            return new SessionClientInfo
            {
                IpAddress = serverIp ?? "Localhost",
                MachineName = Environment.MachineName,
                PlatformVersionNumber = ZenriVia.VERSION
            };
        }
        #endregion

        #region Resources
        private static RepositoryResource[] GetResources(RepositoryBranch branch)
        {
            return branch.GetEntity<Folder>().GetEntitiesOfTypeWithExtension<Folder, RepositoryResource>()
                .Select(fl => fl.GetExtensionData<RepositoryResource>())
                .ToArray();
        }

        /// <summary>
        /// The resource of the branch with this id and type, or null.
        /// </summary>
        public static RepositoryResource GetResource(string repositoryFolderId, string moduleName, string branchName, string id, string typeName)
        {
            return GetResources(GetBranch(repositoryFolderId, moduleName, branchName)).FirstOrDefault(r => r.Id == id && r.TypeName == typeName);
        }

        /// <summary>
        /// The resource with this type and id in the branch folder, or null.
        /// </summary>
        public static RepositoryResource GetResourceForModule(string branchFolderId, string typeName, string id)
        {
            return Folder.GetEntitiesInFolderWithExtension<Folder, RepositoryResource>(branchFolderId)
                .Select(fl => fl.GetExtensionData<RepositoryResource>())
                .FirstOrDefault(r => r.Id == id && r.TypeName == typeName);
        }

        /// <summary>
        /// The resources of the branch that currently exist (committed and not deleted).
        /// </summary>
        public static RepositoryResource[] GetCurrentResources(string repositoryFolderId, string moduleName, string branchName)
        {
            return GetResources(GetBranch(repositoryFolderId, moduleName, branchName))
                .Where(r => r.CurrentResourceState == ResourceState.Current)
                .ToArray();
        }

        /// <summary>
        /// The resources of the branch that existed as of the revision.
        /// </summary>
        public static RepositoryResource[] GetResourcesByRevisionId(string repositoryFolderId, string moduleName, string branchName, string revisionId)
        {
            return GetResources(GetBranch(repositoryFolderId, moduleName, branchName))
                .Where(r => r.ComputeResourceState(UpToRevision(revisionId)).StateOfResource == ResourceState.Current)
                .ToArray();
        }

        private static Predicate<RepositoryCheckin> UpToRevision(string revisionId)
        {
            if (revisionId == null)
            {
                return null;
            }
            return ch => RevisionComparer.XLessOrEqualsY(ch.RevisionId, revisionId);
        }

        /// <summary>
        /// The stored file of the resource as of the revision (the latest one for a null revision):
        /// the file of the newest completed revision up to it, or null when the resource was deleted
        /// there or has no file yet.
        /// </summary>
        public static RepositoryResourceFile GetFileForResource(RepositoryResource resource, string revisionId)
        {
            RepositoryResource.ResourceStateInfo state = resource.ComputeResourceState(UpToRevision(revisionId));
            if (state.StateOfResource != ResourceState.Current)
            {
                return null;
            }
            return resource.GetEntity<Folder>().GetEntitiesOfTypeWithExtension<Document, RepositoryResourceFile>()
                .Where(doc => doc.DocumentID == state.ResourceDocumentId)
                .Select(doc => doc.GetExtensionData<RepositoryResourceFile>())
                .FirstOrDefault();
        }

        public static FileData GetResourceFileData(RepositoryResource resource)
        {
            return GetResourceFileData(resource, null);
        }

        public static FileData GetResourceFileData(RepositoryResource resource, string revisionId)
        {
            RepositoryResourceFile file = GetFileForResource(resource, revisionId);
            return file?.GetEntity<Document>().Data?.GetFileData();
        }

        public static FileData GetResourcePreviewFileData(RepositoryResource resource)
        {
            return GetResourcePreviewFileData(resource, null);
        }

        /// <summary>
        /// The thumbnail stored with the resource file of the revision, or null.
        /// </summary>
        public static FileData GetResourcePreviewFileData(RepositoryResource resource, string revisionId)
        {
            Document document = GetFileForResource(resource, revisionId)?.GetEntity<Document>();
            if (document == null || !document.HasThumbnail)
            {
                return null;
            }
            return document.ThumbnailData?.GetFileData();
        }

        public static ModuleInfoFile GetModuleInfoFile(RepositoryResource resource)
        {
            return GetModuleInfoFile(resource, null);
        }

        /// <summary>
        /// Describes the resource file of the revision (the latest for null) with the check-in that
        /// stored it; null when there is no such file.
        /// </summary>
        public static ModuleInfoFile GetModuleInfoFile(RepositoryResource resource, string revisionId)
        {
            RepositoryResourceFile file = GetFileForResource(resource, revisionId);
            if (file == null)
            {
                return null;
            }
            Folder branchFolder = resource.GetEntity<Folder>().GetFolder();
            RepositoryCheckin checkin = branchFolder?.GetFolderObjects<RepositoryCheckin>().FirstOrDefault(ch => ch.RevisionId == file.RevisionId);
            return new ModuleInfoFile()
            {
                Name = resource.GetEntity().EntityName,
                TypeName = resource.TypeName,
                Id = resource.Id,
                Path = resource.ResourceFolderPath,
                ModifiedOnRevisionId = file.RevisionId,
                ModifiedBy = checkin?.CreatedBy,
                ModifiedDate = checkin?.CreatedOnDate,
                ModifiedByMachine = checkin?.MachineName,
                HasPreview = file.HasPreview
            };
        }
        #endregion

        #region Downloads
        /// <summary>
        /// Writes the latest file of the resource to a temporary file and returns its path.
        /// </summary>
        public static string DownloadResource(AbstractUserContext userContext, string moduleName, string branchName, RepositoryResource resource)
        {
            FileData data = BaseDesignerRepositoryService.Instance.GetModuleFile(userContext, moduleName, branchName, resource.TypeName, resource.Id);
            return WriteResourceFile(resource, data);
        }

        public static string DownloadResourceOfRevision(AbstractUserContext userContext, string moduleName, string branchName, RepositoryResource resource, string revisionId)
        {
            FileData data = BaseDesignerRepositoryService.Instance.GetModuleFileAsOfRevision(userContext, moduleName, branchName, resource.TypeName, resource.Id, revisionId);
            return WriteResourceFile(resource, data);
        }

        public static string DownloadResourceOfDate(AbstractUserContext userContext, string moduleName, string branchName, RepositoryResource resource, DateTime date)
        {
            FileData data = BaseDesignerRepositoryService.Instance.GetModuleFileAsOfDate(userContext, moduleName, branchName, resource.TypeName, resource.Id, date);
            return WriteResourceFile(resource, data);
        }

        /// <summary>
        /// Zips the current files of all resources of the branch into a temporary file and returns
        /// its path.
        /// </summary>
        public static string DownloadResources(AbstractUserContext userContext, string moduleName, string branchName)
        {
            IDesignerRepositoryService service = BaseDesignerRepositoryService.Instance;
            ModuleInfoFile[] files = service.GetModuleResources(userContext, moduleName, branchName);
            return WriteResourcesZip(moduleName, branchName, files, f => service.GetModuleFile(userContext, moduleName, branchName, f.TypeName, f.Id));
        }

        public static string DownloadResourcesOfRevision(AbstractUserContext userContext, string moduleName, string branchName, string revisionId)
        {
            IDesignerRepositoryService service = BaseDesignerRepositoryService.Instance;
            ModuleInfoFile[] files = service.GetModuleResourcesAsOfRevision(userContext, moduleName, branchName, revisionId);
            return WriteResourcesZip(moduleName, branchName, files, f => service.GetModuleFileAsOfRevision(userContext, moduleName, branchName, f.TypeName, f.Id, revisionId));
        }

        public static string DownloadResourcesOfDate(AbstractUserContext userContext, string moduleName, string branchName, DateTime date)
        {
            IDesignerRepositoryService service = BaseDesignerRepositoryService.Instance;
            ModuleInfoFile[] files = service.GetModuleResourcesAsOfDate(userContext, moduleName, branchName, date);
            return WriteResourcesZip(moduleName, branchName, files, f => service.GetModuleFileAsOfDate(userContext, moduleName, branchName, f.TypeName, f.Id, date));
        }

        private static string WriteResourceFile(RepositoryResource resource, FileData data)
        {
            if (data == null)
            {
                throw new LoggedException(string.Format("Resource {0} has no stored file", resource.GetEntity().EntityName));
            }
            string path = Path.Combine(FileUtilities.CreateTempDirectory().FullName, resource.GetEntity().EntityName + RESOURCE_FILE_EXTENSION);
            File.WriteAllBytes(path, data.Contents);
            return path;
        }

        private static string WriteResourcesZip(string moduleName, string branchName, ModuleInfoFile[] files, Func<ModuleInfoFile, FileData> getFile)
        {
            List<FileData> entries = new List<FileData>();
            foreach (ModuleInfoFile file in files)
            {
                FileData data = getFile(file);
                if (data?.Contents == null)
                {
                    continue;
                }
                string entryName = file.Name + RESOURCE_FILE_EXTENSION;
                if (!string.IsNullOrEmpty(file.Path))
                {
                    entryName = file.Path.Trim('/') + "/" + entryName;
                }
                entries.Add(new FileData(entryName, data.Contents));
            }
            string zipName = string.Format("{0}_{1}.zip", moduleName, branchName);
            FileData zip = ZipUtilities.ZipFiles(zipName, entries.ToArray());
            string path = Path.Combine(FileUtilities.CreateTempDirectory().FullName, zipName);
            File.WriteAllBytes(path, zip.Contents);
            return path;
        }
        #endregion
    }
}
