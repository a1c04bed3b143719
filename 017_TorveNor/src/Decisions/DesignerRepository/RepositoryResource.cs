/*
 * Attaches repository bookkeeping to a folder that stands for one checked-in resource. It stores
 * the resource's type name, id and folder path, caches its revision state, and supplies the
 * folder's actions. The getters of LastRevisionId, CurrentResourceDocumentId, CurrentResourceState
 * and ResourceDeleted compute the state lazily while it is NotComputed: ComputeResourceState
 * matches the folder's RepositoryResourceFile documents and RepositoryResourceDelete markers
 * against the branch's completed RepositoryCheckin records, stores the result and may rename the
 * folder. ClearCurrentInfo marks that cache stale. Action callbacks fetch the resource folder, its
 * parent and its grandparent by id and pass the module and branch names to the designer repository
 * service.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Decisions.DesignerRepository.Actions;
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.FileReference;
using TorveNor.ServiceLayer.Services.Folder;

namespace Decisions.DesignerRepository
{
    /// <summary>
    /// Extension data for Folder entities; GetEntity&lt;Folder&gt;() is the resource folder it
    /// describes, and that folder's parent and grandparent are read as the branch and module
    /// folders.
    /// </summary>
    [ExtensionForType(typeof (Folder))]
    public class RepositoryResource : AbstractEntityExtensionData, ICloneable
    {
        /// <summary>
        /// Revision of the newest completed check-in that touched this resource, cached by
        /// ComputeResourceState; null when no completed check-in applies or when a deleted folder
        /// lies on the path to the branch.
        /// </summary>
        [ORMField(typeof(KeyFieldConverter))]
        private string lastRevisionId;

        /// <summary>
        /// Revision of the oldest completed check-in for this resource; ComputeResourceState keeps
        /// the stored value when a new computation finds none.
        /// </summary>
        [ORMField(typeof(KeyFieldConverter))]
        private string initialRevisionId;

        /// <summary>
        /// Document id of the resource file at the last revision; null unless the state is Current.
        /// </summary>
        [ORMField(typeof (KeyFieldConverter))]
        private string _currentResourceDocumentId;

        /// <summary>
        /// Cached state; the value NotComputed makes the lazy getters below recompute and store it.
        /// </summary>
        [ORMField]
        private ResourceState currentResourceState;

        /// <summary>
        /// Written by ComputeResourceState as true exactly when the state is Deleted; the
        /// ResourceDeleted property reads currentResourceState instead of this field.
        /// </summary>
        [ORMField]
        private bool? resourceDeleted;

        [ORMField] 
        private string typeName;

        /// <summary>
        /// Together with typeName, this identifies the resource to the repository service:
        /// BeforeSave queries other resources on both fields, and the delete and merge callbacks
        /// pass both.
        /// </summary>
        [ORMField(typeof(KeyFieldConverter))]
        private string id;

        /// <summary>
        /// Compared in BeforeSave's name conflict check and used to build the facade folder path.
        /// </summary>
        [ORMField]
        private string resourceFolderPath;

        /// <summary>
        /// Compared in BeforeSave; a null value on another resource matches any type.
        /// </summary>
        [ORMField]
        private string resourceType;

        #region GetEntityActions

        /// <summary>
        /// Builds a new action list and keeps only the NavigateToFolderAction entries from the
        /// proposed ones, appending them last. A resource not in the Deleted state gets update,
        /// merge (only when other branches exist), download and two run-flow download actions; a
        /// Deleted one gets only Undelete. Delete is offered in both cases. Reading
        /// CurrentResourceState here may compute and store the state.
        /// </summary>
        public override BaseActionType[] GetEntityActions(BaseActionType[] proposedActions, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            if (CurrentResourceState != ResourceState.Deleted)
            {
                // The update context is built from the parent folder id and this extension's id;
                // the callback runs Update only when it receives an UpdateResourceContext.
                actions.Add( new EditObjectAction(typeof (UpdateResourceContext), "Update Resource", "Update Resource",
                                                  "Upload Update File", new UpdateResourceContext(
                                                                            this.GetEntity<Folder>().EntityFolderID,
                                                                            ExtensionId), null,
                                                  (context, o) =>
                                                      {
                                                          UpdateResourceContext myContext =
                                                              o as UpdateResourceContext;
                                                          if (myContext != null)
                                                          {
                                                              myContext.Update();
                                                          }
                                                      }) { Order = 1 , OkActionName = "UPLOAD", CancelActionName = null});

                // The merge action lists every branch of the module except the one holding this
                // resource.
                string[] branches = AvaliableBranches();
                if (ArrayUtilities.IsNotEmpty(branches))
                {
                    actions.Add(new MakeStringSelectionAction("Merge to Branch", "Merge to Branch", "",
                        MergeResourceToBranch, MakeSelectionType.RadioGroup, "Merge to Branch", "Select Branch", "Ok", "",
                        branches) { AllowGroupActions = true, Order = 2 });
                }

                // Download produces a decObj file through GetFileForResource and cannot be run on
                // a group of items.
                actions.Add( new DownloadFileAction("Download", "Downloads the resource", "Download",
                                               GetFileForResource, new FileInfoData() { FileExtension = "decObj" }, true) { AllowGroupActions = false,Order = 4 });
                // Each run-flow action passes this resource folder's id to its flow as
                // objectFolderId.
                actions.Add(
                    new RunFlowWithDataAction("Download as of Date", "Download branch of Date", "Download",
                                              "513738f3-caaf-422b-9919-aaf1c8320459",
                                              new DataPair[] {new DataPair("objectFolderId", EntityId)}) { Order = 5 });
                actions.Add(
                    new RunFlowWithDataAction("Download Specific Revision", "Download resource of Revision", "Download",
                                              "4603783a-c27f-43b7-8df2-32a99c07edf5",
                                              new DataPair[] { new DataPair("objectFolderId", EntityId) }) { Order = 6 });
            }
            else
            {
                // Refreshes the tree and owning folder, because undeleting changes the resource's
                // state and listing.
                actions.Add(new YesNoAction("Undelete", "Undeletes repository resource", UndeleteResource, "Delete Resource", "Do you want to undelete this repository resource?"){Order = 1, RefreshScope = ActionRefreshScope.TreeAndOwningFolder});
            }

            // Offered whatever the state; Order 3 places it between merge and the download
            // actions.
            actions.Add( new RunFlowWithDataAction("Delete", "Deletes repository resource", null, 
                "2e461d59-0123-11e8-9be4-28f10e26f2c1", 
                new DataPair[] { new DataPair("objectFolderId", EntityId) }) { Order = 3, RefreshScope = ActionRefreshScope.TreeAndOwningFolder});
            actions.AddRange(proposedActions.OfType<NavigateToFolderAction>());
            return actions.ToArray();
        }

        #endregion

        #region ResourceState
        /// <summary>
        /// Shared ORM that BeforeSave uses to query other RepositoryResource records.
        /// </summary>
        private static ORM<RepositoryResource> orm = new ORM<RepositoryResource>();
        /// <summary>
        /// Recomputes the unfiltered state, copies it into the cached fields and stores this
        /// record, so each lazy getter call on a NotComputed instance writes to the database. For a
        /// Current resource it then deserializes the file of the last revision as an
        /// ExportDescription and renames the folder when the names differ; any failure in that step
        /// is swallowed.
        /// </summary>
        private void ComputeResourceState()
        {
            ResourceStateInfo info = ComputeResourceState(null);
            resourceDeleted = (info.StateOfResource == ResourceState.Deleted);
            currentResourceState = info.StateOfResource;
            _currentResourceDocumentId = info.ResourceDocumentId;
            this.lastRevisionId = info.RevisionId;
            // A computation that found no completed check-in yields null here, which keeps the
            // previously stored initial revision.
            this.initialRevisionId = info.InitialRevisionId ?? this.initialRevisionId;
            // Stored before the rename step, so the computed state persists even if that step
            // fails or returns early.
            this.Store();
            if (currentResourceState == ResourceState.Current)
            {
                try
                {
                    // LastRevisionId does not recompute here, because the state was just set to
                    // Current.
                    FileData data = RepositoryHelper.GetResourceFileData(this, this.LastRevisionId);
                    if (data == null)
                    {
                        return;
                    }
                    Folder entity = this.GetEntity<Folder>();
                    using (MemoryStream m = new MemoryStream(data.Contents))
                    {
                        ExportDescription desc =
                            (ExportDescription)
                            XmlSerializerFactory.GetSerializerForType(typeof (ExportDescription)).Deserialize(m);
                        // Nothing is stored when the folder name already matches.
                        if (entity.EntityName == desc.Name)
                        {
                            return;
                        }
                        entity.EntityName = desc.Name;
                        entity.Store();
                        
                    }
                }
                catch
                {
                    // failing to refresh the name is not fatal
                }
            }
        }

        /// <summary>
        /// Result of a state computation; ComputeResourceState(Predicate) returns it without
        /// changing or storing the cached fields.
        /// </summary>
        public class ResourceStateInfo
        {
            public string RevisionId;
            public string InitialRevisionId;
            public string ResourceDocumentId;

            public ResourceState StateOfResource;

            public DateTime? RevisionDateTime; // represents the revision listed above

            public ResourceStateInfo(string revisionId, string resourceDocumentId, ResourceState stateOfResource, DateTime? revisionDateTime, string initialRevisionId)
            {
                RevisionId = revisionId;
                InitialRevisionId = initialRevisionId;
                ResourceDocumentId = resourceDocumentId;
                StateOfResource = stateOfResource;
                RevisionDateTime = revisionDateTime;
            }
        }

        /// <summary>
        /// Derives the state from branch history without touching cached fields; include, when
        /// given, limits which check-ins count. Walking up from the resource folder to the
        /// repositories folder, a deleted folder or the absence of any branch folder gives Deleted.
        /// The oldest completed match becomes the initial revision and the newest decides the
        /// result: a delete marker gives Deleted with that revision, a document gives Current with
        /// its id, no match gives NotCommitted.
        /// </summary>
        public ResourceStateInfo ComputeResourceState(Predicate<RepositoryCheckin> include)
        {
            Folder moduleFolder = this.GetEntity<Folder>();
            Folder currentFolder = moduleFolder;
            Folder currentBranch = null;

            // Stops at the first folder with RepositoriesFolderBehavior or at the top; if branch
            // folders nest, the last one met on the way up, nearest the repositories folder, is
            // kept.
            while (currentFolder != null && !(currentFolder.GetFolderBehavior() is RepositoriesFolderBehavior))
            {
                if (currentFolder.GetFolderBehavior() is BranchFolderBehavior)
                {
                    currentBranch = currentFolder;
                }
                if (currentFolder.Deleted)
                {
                    // deleted folders are treated as part of the deleted state.
                    return GetDeletedState();
                }
                currentFolder = currentFolder.GetFolder();
            }

            if (currentBranch == null)
            {
                // branch folder returned as null when referential integrity issue (i.e. fetch returned null).  For now, we treat deleted folders as part of the deleted state.
                return GetDeletedState();
            }

            // Check-ins are sorted by string comparison and reversed; lookups below match by equal
            // revision id with FirstOrDefault, so this order matters only when two check-ins share
            // an id.
            RepositoryCheckin[] checkins = currentBranch.GetFolderObjects<RepositoryCheckin>(false, true);
            Array.Sort(
                checkins, (one, two) => one.RevisionId.CompareTo(two.RevisionId));
            Array.Reverse(checkins);

            // folder locations are already restricted to this specific resource
            Document[] documents = moduleFolder.GetEntitiesOfTypeWithExtension<Document, RepositoryResourceFile>(); 
            RepositoryResourceDelete[] deletes = moduleFolder.GetEntitiesOfType<RepositoryResourceDelete>();
            List<Tuple<string, object>> repositoryItems = new List<Tuple<string, object>>();
            // Each document and delete marker is paired with the revision it was written in; Item2
            // keeps the entity for the type test below.
            Array.ForEach(documents, delegate(Document f) { repositoryItems.Add(new Tuple<string,object>( f.GetExtensionData<RepositoryResourceFile>().RevisionId, f)); });
            Array.ForEach(deletes, delegate(RepositoryResourceDelete f) { repositoryItems.Add(new Tuple<string, object>(f.RevisionId, f)); });

            Tuple<string, object>[] entities = repositoryItems.ToArray();
            // Ordered with RevisionComparer, so the first and last matches follow revision order.
            RevisionComparer revisionComparer = new RevisionComparer();
            Array.Sort(entities, (one, two) => revisionComparer.Compare(one.Item1, two.Item1));
            string initialRevision = null;

            // The first completed, included entry in ascending order is the initial revision; for
            // entries at revisions r1, r2 and r3 where only r2 and r3 are completed, this picks
            // r2.
            foreach (Tuple<string, object> entity in entities)
            {
                RepositoryCheckin checkin = checkins.FirstOrDefault(c => c.RevisionId == entity.Item1);

                if (checkin != null && (include == null || include(checkin)) && checkin.State == "Completed")
                {
                    // this is completed and should be used for the revision.  
                    initialRevision = entity.Item1;
                    break;
                }
            }
            Array.Reverse(entities); // go in reverse order again now
            // The newest completed, included entry decides the state, so a delete marker newer
            // than every completed document gives Deleted, while a later document gives Current
            // again.
            foreach (Tuple<string, object> entity in entities)
            {
                RepositoryCheckin checkin = checkins.FirstOrDefault(c => c.RevisionId == entity.Item1);

                if (checkin != null && (include == null || include(checkin)) && checkin.State == "Completed")
                {
                    // this is completed and should be used for the revision.  

                    // just use the first one.
                    if (entity.Item2 is RepositoryResourceDelete)
                    {
                        var state = GetDeletedState();
                        state.RevisionId = checkin.RevisionId;
                        state.RevisionDateTime = checkin.CreatedOnDate;
                        return state;
                    }
                    // Only documents and delete markers were added, so any entry that is not a
                    // delete marker is a Document.
                    return new ResourceStateInfo(checkin.RevisionId,
                                                 (entity.Item2 as Document).DocumentID,
                                                 ResourceState.Current, checkin.CreatedOnDate, initialRevision);
                }
            }

            // No completed check-in matched, which includes the case of a folder with no documents
            // and no delete markers.
            return new ResourceStateInfo(null, null, ResourceState.NotCommitted, null, null);
        }
        #endregion

        #region MakeActions
        /// <summary>
        /// Fetches the parent folder of the resource folder and its parent, reads that
        /// grandparent's RepositoryModule name, asks the service for the module's branches and
        /// removes the first one named like the parent. Fetch results are used without null checks,
        /// so both folder levels must exist.
        /// </summary>
        internal string[] AvaliableBranches()
        {   
            string entityId = this.GetEntity<Folder>().EntityFolderID;
            ORM<Folder> orm = new ORM<Folder>();

            Folder containerFolder = orm.Fetch(entityId);
            Folder parentFolder = orm.Fetch(containerFolder.EntityFolderID);

            List<string> result = new List<string>(BaseDesignerRepositoryService.Instance.GetBranches(UserContextHolder.GetCurrent(),parentFolder.GetExtensionData<RepositoryModule>().ModuleName));
            result.Remove(containerFolder.EntityName);
            return result.ToArray();
        }

        /// <summary>
        /// Download callback: fetches the resource folder, its parent and its grandparent by id,
        /// has RepositoryHelper download the resource for the grandparent's module name and the
        /// parent's name, and wraps the result with FileReferenceSteps.LoadFromPath.
        /// </summary>
        internal FileReference GetFileForResource(AbstractUserContext userContext, string resourceFolderId)
        {
            ORM<Folder> orm = new ORM<Folder>();
            
            Folder resourceEntityfolder = orm.Fetch(resourceFolderId);
            Folder throwawayBranchFolder = orm.Fetch(resourceEntityfolder.EntityFolderID);
            Folder moduleFolder = orm.Fetch(throwawayBranchFolder.EntityFolderID);
            RepositoryResource resource = resourceEntityfolder.ExtensionData as RepositoryResource;

            return FileReferenceSteps.LoadFromPath(RepositoryHelper.DownloadResource(userContext,
                                                                 moduleFolder.GetExtensionData<RepositoryModule>().ModuleName,
                                                                 throwawayBranchFolder.EntityName, resource));
        }

        /// <summary>
        /// Opens a check-in on the module and the parent folder's branch, deletes the module file
        /// identified by the resource's type name and id, and commits that session.
        /// </summary>
        internal void DeleteResource(AbstractUserContext userContext, string resourceFolderId)
        {
            IDesignerRepositoryService repository = BaseDesignerRepositoryService.Instance;
            ORM<Folder> orm = new ORM<Folder>();

            Folder resourceEntityfolder = orm.Fetch(resourceFolderId);
            Folder throwawayBranchFolder = orm.Fetch(resourceEntityfolder.EntityFolderID);
            Folder moduleFolder = orm.Fetch(throwawayBranchFolder.EntityFolderID);
            RepositoryResource resource = resourceEntityfolder.ExtensionData as RepositoryResource;

            string sessionId = repository.StartCheckin(userContext, RepositoryHelper.GetServerSessionInfo(),
                                                       moduleFolder.GetExtensionData<RepositoryModule>().ModuleName,
                                                       throwawayBranchFolder.EntityName,
                                                       String.Format("Delete {0} resource", resourceEntityfolder.EntityName));
            repository.DeleteModuleFile(userContext, sessionId, resource.TypeName, resource.Id);
            repository.Commit(UserContextHolder.GetCurrent(), sessionId);
        }

        /// <summary>
        /// Restores a resource by checking in the file of its highest stored revision again, with
        /// its thumbnail when the document has one. Does nothing when the folder holds no resource
        /// documents.
        /// </summary>
        internal void UndeleteResource(AbstractUserContext userContext, string resourceFolderId)
        {
            IDesignerRepositoryService repository = BaseDesignerRepositoryService.Instance;
            ORM<Folder> orm = new ORM<Folder>();

            Folder resourceEntityfolder = orm.Fetch(resourceFolderId);
            Folder throwawayBranchFolder = orm.Fetch(resourceEntityfolder.EntityFolderID);
            Folder moduleFolder = orm.Fetch(throwawayBranchFolder.EntityFolderID);
            RepositoryResource resource = resourceEntityfolder.ExtensionData as RepositoryResource;

            // Ordered descending with RevisionComparer, so FirstOrDefault takes the highest
            // revision.
            RepositoryResourceFile resourceFile = resource.GetEntity<Folder>().GetEntitiesOfTypeWithExtension<Document, RepositoryResourceFile>()
                .Select(doc => doc.GetExtensionData<RepositoryResourceFile>()).OrderByDescending(r => r.RevisionId, new RevisionComparer()).FirstOrDefault();
            if (resourceFile == null)
            {
                return;
            }

            FileData data = resourceFile.GetEntity<Document>().Data.GetFileData();
            FileData previewData = null;
            if (resourceFile.HasPreview)
            {
                previewData = resourceFile.GetEntity<Document>().ThumbnailData.GetFileData();
            }

            string sessionId = repository.StartCheckin(userContext, RepositoryHelper.GetServerSessionInfo(),
                                                       moduleFolder.GetExtensionData<RepositoryModule>().ModuleName,
                                                       throwawayBranchFolder.EntityName,
                                                       String.Format("Undelete resource id = {0}", resourceFolderId));
            // Reading LastRevisionId computes and stores the state first if it is NotComputed.
            repository.UpdateModuleFile(userContext, sessionId, 
                                        resource.LastRevisionId, 
                                        resource.TypeName, resource.Id, resource.GetEntity<Folder>().EntityName,
                                        resource.ResourceFolderPath, data, previewData);
            repository.Commit(userContext, sessionId);
        }

        /// <summary>
        /// Merge callback: asks the service to copy the resource, identified by type name and id,
        /// from the parent folder's branch to the chosen branch; no check-in session is opened
        /// here.
        /// </summary>
        internal void MergeResourceToBranch(AbstractUserContext userContext, string resourceFolderId, string branchName)
        {
            IDesignerRepositoryService repository = BaseDesignerRepositoryService.Instance;
            ORM<Folder> orm = new ORM<Folder>();

            Folder resourceEntityfolder = orm.Fetch(resourceFolderId);
            Folder throwawayBranchFolder = orm.Fetch(resourceEntityfolder.EntityFolderID);
            Folder moduleFolder = orm.Fetch(throwawayBranchFolder.EntityFolderID);
            RepositoryResource resource = resourceEntityfolder.ExtensionData as RepositoryResource;

            repository.CopyToBranch(userContext, RepositoryHelper.GetServerSessionInfo(),
                moduleFolder.GetExtensionData<RepositoryModule>().ModuleName,
                throwawayBranchFolder.EntityName, branchName,
                resource.TypeName, resource.Id);
        }

        #endregion

        #region Save

        /// <summary>
        /// Validation before persisting; a resource whose computed state is Deleted skips every
        /// check. Otherwise a BusinessRuleException is thrown when a live resource with the same id
        /// and type name sits under a different grandparent folder, or when a same-named sibling
        /// folder with matching type and folder path has a different id. A missing folder, parent
        /// or grandparent returns before the facade step and before base.BeforeSave.
        /// </summary>
        public override void BeforeSave()
        {
            // Calls the computation directly rather than the lazy property, so this check stores
            // nothing.
            if(ComputeResourceState(null).StateOfResource == ResourceState.Deleted)
            {
                base.BeforeSave();
                return;
            }
            // Filters by the id and type_name columns, then drops this record and any resource
            // whose folder is missing or deleted or whose state is Deleted; the query is
            // enumerated only in the loop below, after the early returns, and reading
            // CurrentResourceState on the others may compute and store their state.
            IEnumerable<RepositoryResource> otherresources = orm.Fetch(new WhereCondition[]
                                                                           {
                                                                               new FieldWhereCondition("id", QueryMatchType.Equals, this.id),
                                                                               new FieldWhereCondition("type_name", QueryMatchType.Equals, this.typeName)
                                                                }).
                Where(
                    i => i.EntityId != EntityId && i.GetEntity<Folder>() != null && i.GetEntity<Folder>().Deleted == false &&
                         i.CurrentResourceState != ResourceState.Deleted);

            Folder myresourceFolder = this.GetEntity<Folder>();
            if (myresourceFolder == null)
            {
                return;
            }

            // The parent is scanned for sibling resources below, and the grandparent is compared
            // with the grandparents of the other resources.
            Folder myRd = myresourceFolder.GetFolder();
            if (myRd == null)
            {
                return;
            }

            Folder repository = myRd.GetFolder();
            if (repository == null)
            {
                return;
            }

            foreach ( var resource in otherresources)
            {
                Folder res = resource.GetEntity<Folder>();
                if (res != null)
                {
                    Folder rd = res.GetFolder();
                    if (rd != null)
                    {
                        Folder repo = rd.GetFolder();

                        if (repo != null)
                        {
                            // The same resource found under another grandparent folder is a
                            // conflict.
                            if (repo.FolderID != repository.FolderID)
                            {
                                throw new BusinessRuleException("Resource " + myresourceFolder.EntityName +
                                                                " already exists in project " + repo.EntityName +
                                                                " - cannot be checked into project " +
                                                                repository.EntityName);
                            }
                        }
                    }
                }
            }
            // Name conflicts are checked among the parent's undeleted resource folders whose
            // entity name equals this folder's name.
            Folder[] entities = myRd.GetEntitiesOfTypeWithExtension<Folder, RepositoryResource>();
            Folder[] matchingfolders;
            if (entities != null)
            {
                matchingfolders =
                    entities.Where(
                        res => !res.Deleted && res.EntityName != null && res.EntityName.Equals(myresourceFolder.EntityName)).ToArray();
                
                if (matchingfolders.Length > 0)
                {
                    foreach (RepositoryResource resource in matchingfolders.Select(n => n.GetExtensionData<RepositoryResource>()))
                    {
                        if (resource != null)
                        {
                            // A sibling without a stored resource type is compared regardless of
                            // type.
                            if (resource.resourceType == null || resource.resourceType.Equals(resourceType))
                            {
                                // APPLICABLE => resource where folder path is equal to this one and ids are different 
                                if (resource.resourceFolderPath != null &&
                                    resource.resourceFolderPath.Equals(resourceFolderPath))
                                {
                                    // now, if id is different, this is a conflict.
                                    if (!resource.id.Equals(id) && !resource.Deleted)
                                    {
                                        throw new BusinessRuleException("Resource with the name " +
                                                                        myresourceFolder.EntityName + 
                                                                        " already exists in project " + repository.EntityName + " with a different ID - delete the original resource from the Repository first");
                                    }
                                }
                            }
                        }

                    }
                }
            }

            // Folder resources include their own name in the facade path, so ResourceFolderPath
            // "A/B" and name "C" give "A/B/C" and an empty path gives "C"; other types use
            // ResourceFolderPath alone.
            string folderPath = null;
            if (this.TypeName != typeof(Folder).FullName)
            {
                folderPath = this.ResourceFolderPath;
            }
            else
            {
                folderPath = string.IsNullOrEmpty(this.ResourceFolderPath)
                                 ? this.GetEntity<Folder>().EntityName
                                 : string.Format("{0}/{1}", this.ResourceFolderPath, this.GetEntity<Folder>().EntityName);
            }

            // No facade folder is ensured for an empty path.
            if(!String.IsNullOrEmpty(folderPath))
            {
                RepositoryFolderFacadeBehavior.EnsureFacadeFolder(this.GetEntity<Folder>().EntityFolderID, folderPath);
            }
            base.BeforeSave();
        }

        #endregion

        #region ClearCurrentInformation
        public override bool IsUserSettable => false;

        /// <summary>
        /// Lazy getter: on a NotComputed state it runs ComputeResourceState, which also stores the
        /// record. The setter writes only the field and leaves the state as it is.
        /// </summary>
        public string LastRevisionId
        {
            get
            {
                if (currentResourceState == ResourceState.NotComputed)
                {
                    ComputeResourceState();
                }
                return lastRevisionId;
            }
            set { lastRevisionId = value; }
        }

        /// <summary>
        /// Not lazy: it returns the last stored value even while the state is NotComputed.
        /// </summary>
        public string InitialRevisionId
        {
            get { return initialRevisionId; }
            set { initialRevisionId = value; }
        }
        
        public string TypeName
        {
            get { return typeName; }
            set { typeName = value; }
        }
        
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        public string ResourceFolderPath
        {
            get { return resourceFolderPath; }
            set { resourceFolderPath = value; }
        }

        /// <summary>
        /// Same lazy pattern as LastRevisionId; the value is null unless the computed state is
        /// Current.
        /// </summary>
        public string CurrentResourceDocumentId
        {
            get
            {
                if (currentResourceState == ResourceState.NotComputed)
                {
                    ComputeResourceState();
                }
                return _currentResourceDocumentId;
            }
            set { _currentResourceDocumentId = value; }
        }

        /// <summary>
        /// Lazy getter; the setter does not update the cached revision or document id.
        /// </summary>
        public ResourceState CurrentResourceState
        {
            get
            {
                if (currentResourceState == ResourceState.NotComputed)
                {
                    ComputeResourceState();
                }
                return currentResourceState;
            }
            set { currentResourceState = value; }
        }

        /// <summary>
        /// Unlike the stored resourceDeleted field, this reports true for NotCommitted as well as
        /// Deleted.
        /// </summary>
        [Obsolete]
        public bool ResourceDeleted
        {
            get
            {
                if (currentResourceState == ResourceState.NotComputed)
                {
                    ComputeResourceState();
                }
                return currentResourceState == ResourceState.Deleted || currentResourceState == ResourceState.NotCommitted;
            }
        }

        /// <summary>
        /// Marks the cache stale so the next lazy getter recomputes; the initial revision id is
        /// kept. With recompute true it recomputes and stores at once, otherwise nothing is stored
        /// here.
        /// </summary>
        public void ClearCurrentInfo(bool recompute = false)
        {
            currentResourceState = ResourceState.NotComputed;
            _currentResourceDocumentId = null;
            lastRevisionId = null;
            if (recompute)
                ComputeResourceState();
        }

        #endregion

        /// <summary>
        /// Returns a new instance on each call, so callers can set its revision fields.
        /// </summary>
        ResourceStateInfo GetDeletedState()
        {
            return new ResourceStateInfo(null, null, ResourceState.Deleted, null, null);
        }
        public string ResourceType
        {
            get { return resourceType; }
            set { resourceType = value; }
        }

        /// <summary>
        /// Copies only Id, TypeName and ResourceFolderPath; revision fields, resource type and the
        /// entity link are left at their defaults.
        /// </summary>
        public object Clone()
        {
            var clone = new RepositoryResource();
            clone.Id = Id;
            clone.TypeName = TypeName;
            clone.ResourceFolderPath = ResourceFolderPath;

            return clone;
        }
    }
}
