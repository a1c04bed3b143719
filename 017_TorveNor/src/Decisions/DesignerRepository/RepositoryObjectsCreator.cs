/*
 * Creates and stores the records behind a repository: module and branch folders, resource folders,
 * resource documents, check-in entries and checkout history. The folder and document creators save
 * through FolderService or DocumentService. All of them except CreateResource then send a
 * folder-change event to the calling account. Check-in and checkout records are written directly
 * with Store and tied to a branch folder through EntityFolderID. Revision ids go into each
 * object's extension data or fields, linking stored items to a revision.
 */
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Tagging;
using System.Linq.Expressions;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;

namespace Decisions.DesignerRepository
{
      public class RepositoryObjectsCreator : IRepositoryObjectsCreator
        {
            /// <summary>
            /// Backing field for Instance, created on first access and reused afterwards.
            /// </summary>
            private static RepositoryObjectsCreator creator;
            public static RepositoryObjectsCreator Instance { 
                get { return creator ?? (creator = new RepositoryObjectsCreator()); }
            }
            /// <summary>
            /// Creates a child folder of the module folder marked with BranchFolderBehavior. Its
            /// RepositoryBranch records revisionId as InitialRevisionId only when a revision id is
            /// given.
            /// </summary>
            public Folder CreateBranch(AbstractUserContext context, string branchName, string modulefolderId, string revisionId = null)
            {
                Folder branchFolder = new Folder(branchName, modulefolderId);
                branchFolder.ExtensionData = string.IsNullOrEmpty(revisionId) ? new RepositoryBranch() : new RepositoryBranch() {InitialRevisionId = revisionId};
                branchFolder.FolderBehaviorType = typeof(BranchFolderBehavior).FullName;
                Folder folder = branchFolder;
                // The added event is sent after Save and carries the new folder's id, its parent,
                // and a flag marking a tree-structure change.
                FolderService.Instance.Save(context, folder);
                ClientEventsService.SendEvent(context.GetAccount().AccountID, FolderMessage.FolderChangeEventId, new FolderAddedMessage() { ParentFolderId = modulefolderId, FolderId = folder.FolderID, TreeStructureImpact = true });
                return folder;
            }

            /// <summary>
            /// Sets SecurityFolderId to ServiceRepositoryConstants.ROOT_FOLDER_ID, which
            /// CreateBranch does not set.
            /// </summary>
            public Folder CreateModule(AbstractUserContext context, string moduleName, string folderName, string parentFolderId, string revisionId = null)
            {
                Folder moduleFolder = new Folder(folderName, parentFolderId);
                // ModuleName is always set; without a revision id the module's extension data
                // carries no revision.
                moduleFolder.ExtensionData = string.IsNullOrEmpty(revisionId) ? new RepositoryModule() {ModuleName = moduleName} : new RepositoryModule() {InitialRevisionId = revisionId, ModuleName = moduleName};
                moduleFolder.FolderBehaviorType = typeof(ModuleFolderBehavior).FullName;
                moduleFolder.SecurityFolderId = ServiceRepositoryConstants.ROOT_FOLDER_ID;
                Folder folder = moduleFolder;
                FolderService.Instance.Save(context, folder);

                // Two events follow the save: one announcing the added folder and one marking the
                // parent folder as changed.
                ClientEventsService.SendEvent(context.GetAccount().AccountID, FolderMessage.FolderChangeEventId, new FolderAddedMessage() { ParentFolderId = parentFolderId, FolderId = folder.FolderID, TreeStructureImpact = true });
                ClientEventsService.SendEvent(context.GetAccount().AccountID, FolderMessage.FolderChangeEventId, new FolderChangedMessage(parentFolderId));
                return folder;
            }

            /// <summary>
            /// Adds the file as a document in resourceFolderId, titled from the entity name and
            /// revision. For example, entityName "Orders" and revisionId "r7" give the title
            /// "Orders_r7".
            /// </summary>
            public void AddResourceFile(AbstractUserContext context, string entityName, string resourceFolderId, FileData data, FileData previewData, string revisionId)
            {
                var docService = DocumentService.Instance;
                string docId = docService.AddDocument(context, resourceFolderId, new TitleDescriptionAndFile()
                {
                    File = data,
                    Title = $"{entityName}_{revisionId}"
                });
                // A thumbnail is attached only when preview data is supplied.
                if (previewData != null)
                {
                    docService.AddThumbnailToDocument(context, docId, previewData);
                }
                // AddDocument received only a title and file. The document is therefore fetched
                // again by id and saved a second time to set ForceDatabaseStorage and attach the
                // revision as extension data.
                var doc = docService.GetByID(context, docId);
                doc.ForceDatabaseStorage = true;
                doc.ExtensionData = new RepositoryResourceFile() { RevisionId = revisionId };
                DocumentService.Instance.Save(context, doc);
                ClientEventsService.SendEvent(context.GetAccount().AccountID, FolderMessage.FolderChangeEventId, new FolderChangedMessage() { FolderId = resourceFolderId });
            }
            /// <summary>
            /// Follows the same steps as AddResourceFile but attaches no preview. Its extension
            /// data also keeps the server file's time and path from data.
            /// </summary>
            public void AddServerResourceFile(AbstractUserContext context, string entityName, string resourceFolderId, ServerFileData data, string revisionId)
            {
                var docService = DocumentService.Instance;
                string docId = docService.AddDocument(context, resourceFolderId, new TitleDescriptionAndFile()
                {
                    File = data,
                    Title = $"{entityName}_{revisionId}"
                });
                var doc = docService.GetByID(context, docId);
                doc.ForceDatabaseStorage = true;
                doc.ExtensionData = new RepositoryServerResourceFile() { RevisionId = revisionId, ServerFileTime = data.ServerFileTime, FilePath = data.FilePath };
                DocumentService.Instance.Save(context, doc);
                ClientEventsService.SendEvent(context.GetAccount().AccountID, FolderMessage.FolderChangeEventId, new FolderChangedMessage() { FolderId = resourceFolderId });
            }
            /// <summary>
            /// Wraps a RepositoryResource in a new folder under entityFolderId with
            /// ResourceFolderBehavior and returns the resource, not the folder. No client event is
            /// sent here.
            /// </summary>
            public RepositoryResource CreateResource(AbstractUserContext context, string entityName, string entityFolderId, string id, string typeName, string path, string revisionId, string resourceType = null)
            {
                RepositoryResource resource = new RepositoryResource()
                {
                    Id = id,
                    TypeName = typeName,
                    InitialRevisionId = revisionId,
                    ResourceFolderPath = path, 
                    ResourceType = resourceType
                };
                Folder folder = new Folder()
                {
                    EntityName = entityName,
                    EntityFolderID = entityFolderId,
                    FolderBehaviorType = typeof(ResourceFolderBehavior).FullName,
                    ExtensionData = resource
                };
                FolderService.Instance.Save(context, folder);
                return resource;
            }

            /// <summary>
            /// Builds a check-in record for the branch folder from the session's IP address,
            /// machine name and platform version, plus the given notes, state, repository state and
            /// tag flag. It stores the record before returning it.
            /// </summary>
            public RepositoryCheckin CreateCheckin(SessionClientInfo sessionInfo, string entityName, string notes, string branchFolderId, string revisionId,
                bool isTag, string state, RepositoryState repositoryState)
            {
                RepositoryCheckin checkin = new RepositoryCheckin()
                {
                    RevisionId = revisionId,
                    IsTag = isTag,
                    IpAddress = sessionInfo.IpAddress,
                    MachineName = sessionInfo.MachineName,
                    PlatformVersionNumber = sessionInfo.PlatformVersionNumber,
                    EntityFolderID = branchFolderId,
                    EntityName = entityName,
                    Notes = notes,
                    State = state,
                    RepositoryState = repositoryState
                };
                checkin.Store();
                return checkin;
            }

            /// <summary>
            /// Records a checkout of revisionId on the branch with state Started. The entity name
            /// joins the fixed prefix Chekout_ with the session's IP address.
            /// </summary>
            public RepositoryCheckoutHistory CreateCheckout(SessionClientInfo sessionInfo, string branchFolderId, string revisionId)
            {
                RepositoryCheckoutHistory checkout = new RepositoryCheckoutHistory()
                {
                    CheckoutRevisionId = revisionId,
                    IpAddress = sessionInfo.IpAddress,
                    MachineName = sessionInfo.MachineName,
                    PlatformVersionNumber = sessionInfo.PlatformVersionNumber,
                    EntityFolderID = branchFolderId,                    
                    EntityName = $"Chekout_{sessionInfo.IpAddress}",
                    State = "Started"
                };
                // Store persists the record, and the same instance is returned to the caller.
                checkout.Store();
                return checkout;
            }
        } 
}
