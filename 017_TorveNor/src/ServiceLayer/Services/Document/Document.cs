/*
 * Holds a document entity stored by the ORM, with its file content and thumbnail in separate,
 * lazily loaded storage entities. The file name and size are copied onto the document itself.
 * BeforeSave refreshes them from storage when storage was loaded or changed, and the getters fall
 * back to GetNameAndSize, which reads storage and stores the document again. GetActions builds the
 * user's actions from folder permissions, with one set for primary documents and another for
 * archived versions, which are those with a DocumentReferenceID. Deleting a primary document also
 * deletes its archived versions through DocumentService. The thumbnail storage classes keep the
 * bytes either in the database or in a file under the document base directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.EntityDetails;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.ServiceLayer.Services.Document
{
    /// <summary>
    /// This class represents a Document Entity that was uploaded into the platform.
    /// It will contain the file information as well as some helper methods to quickly handle documents.
    /// Documents are versionable and represent a single DocumentID.  The DocumentID will remain constant even if
    /// the document data is updated.
    ///
    /// There are two classes that are responsible for the document data.  One where the document data is packaged into
    /// a ORM file and another where it stores a pointer to the file system.
    /// </summary>
    [ORMEntity("document", OldName="entity_document")]
    [DataContract]
    [Writable]
    [Exportable]
    public class Document : AbstractFolderEntity, IImportPolicy, IPlatformEntityImageProvider, ISearchContentEntity
    {
        /// <summary>
        /// One static logger is shared by all Document instances.
        /// </summary>
        private static Log log = new Log("Document");

        [WritableValue]
        [ORMPrimaryKeyField("document_id")]
        private string documentID;

        /// <summary>
        /// Null marks a primary document; any value marks an archived version, which changes the
        /// actions offered and skips version deletion.
        /// </summary>
        [WritableValue]
        [ORMField("document_reference_id", typeof(KeyFieldConverter))]
        private string documentReferenceID;

        [WritableValue]
        [ORMField]
        private string documentType;

        /// <summary>
        /// DocumentSize treats -1 as "not known yet" and then loads the size from storage.
        /// </summary>
        [WritableValue]
        [ORMField("doc_size", OldNameWasDefault=true)]
        private long size;

        [WritableValue]
        [ORMField]
        private bool hasThumbnail;

        [WritableValue]
        [ORMField]
        private bool _forceDatabaseStorage;

        [WritableValue]
        [ORMField]
        private bool isPublic;

        /// <summary>
        /// Not writable like the other fields; null means not known yet, and DocumentFileName then
        /// loads it from storage.
        /// </summary>
        [ORMField]
        private string documentFileName;
        
        /// <summary>
        /// The content lives in its own storage entity loaded lazily, so reading document metadata
        /// does not load the file.
        /// </summary>
        private readonly ORMRelationship<AbstractDocumentStorage> documentData = new ORMRelationship<AbstractDocumentStorage>("document__storage_id", ORMRelationshipType.KeyContained, true)
        {
            Lazy = true,
            CascadingDelete = true
        };
        /// <summary>
        /// The thumbnail uses the same lazy pattern as the content.
        /// </summary>
        private readonly ORMRelationship<AbstractDocumentThumbnailStorage> thumbnailData = new ORMRelationship<AbstractDocumentThumbnailStorage>("doc_thumbnail_storage_id", ORMRelationshipType.KeyContained, true)
        {
            Lazy = true,
            CascadingDelete = true,
            FieldRenamedFrom = "document__thumbnail_storage_id"
        };

        [DataMember]
        public bool HasThumbnail
        {
            get { return this.hasThumbnail; }
            set { this.hasThumbnail = value; }
        }

        [DataMember]
        public bool IsPublic
        {
            get { return this.isPublic; }
            set { this.isPublic = value; }
        }

        [DataMember]
        [ExcludeInDescription]
        public string DocumentID
        {
            get { return this.documentID;}
            set { this.documentID = value;}
        }
            
        [DataMember]
        public string DocumentType
        {
            get { return this.documentType; }
            set {  this.documentType = value; }
        }

        [DataMember]
        public string DocumentName
        {
            // The document name is the entity name, so renaming either changes both.
            get { return EntityName; }
            set { EntityName = value; }
        }

        [DataMember]
        public string DocumentFileName
        {
            get
            {
                // If storage is missing the name stays null, and every later read tries storage
                // again.
                if (documentFileName == null)
                {
                    GetNameAndSize();
                }
                return documentFileName;
            }
            set => documentFileName = value;
        }

        [DataMember]
        public long DocumentSize
        {
            get
            {
                // Only -1 triggers loading, so a stored size of 0 is returned as is; if storage is
                // missing, -1 is returned.
                if (size != -1)
                {
                    return size;
                }

                GetNameAndSize();

                return size;
            }
            set { this.size = value; }
        }

        /// <summary>
        /// Reads name and size from storage through FetchWithValue(true), as GetDataWithoutCache
        /// does, then stores the document; a property read can therefore write the document to the
        /// database.
        /// </summary>
        internal void GetNameAndSize()
        {
            AbstractDocumentStorage storage = documentData.FetchWithValue(true);

            // With no storage, the fields are left as they were and the getters return null or -1.
            if (storage == null)
            {
                log.Debug("documentData.Value is null for DocumentName:" + EntityName);
                return;
            }

            FileInfoData fileInfo = storage.GetFileInfo();

            // Storage that exists but gives no file info is an error, unlike missing storage.
            if (fileInfo == null)
            {
                throw new LoggedException("no FileInfoData was created for document data");
            }

            size = fileInfo.Length;
            documentFileName = fileInfo.FileName;

            // Persists the loaded name and size, so later reads need no storage lookup.
            TorveNor.Data.ORMapper.ORM<Document> orm = new ORM<Document>();
            orm.Store(this);
        }

        public override void BeforeSave()
        {
            base.BeforeSave();
            // Values are refreshed only when storage was fetched or changed, so saving never loads
            // the content just to read its size.
            if (documentData != null && (documentData.WasFetched() || documentData.IsDirty()))
            {
                if (documentData.Value != null)
                {
                    FileInfoData fileInfoData = documentData.Value.GetFileInfo();
                    if (fileInfoData != null)
                    {
                        this.size = fileInfoData.Length;
                        documentFileName = fileInfoData.FileName;
                    }
                }
            }
        }

        public string DocumentReferenceID
        {
            get { return documentReferenceID; }
            set { documentReferenceID = value; }
        }

        [WritableValue]
        [ExcludeInDescription]
        [PropertyHidden]
        public AbstractDocumentStorage Data
        {
            // Reading Value goes through the lazy relationship and may load the storage entity.
            get { return this.documentData.Value;  }
            set { this.documentData.Value = value; }
        }

        public AbstractDocumentStorage GetDataWithoutCache()
        {
            return this.documentData.FetchWithValue(true);
        }

        [WritableValue]
        [ExcludeInDescription]
        [PropertyHidden]
        public AbstractDocumentThumbnailStorage ThumbnailData
        {
            get { return this.thumbnailData.Value; }
            set { this.thumbnailData.Value = value; }
        }

        [DataMember]
        public bool ForceDatabaseStorage
        {
            get { return this._forceDatabaseStorage; }
            set { this._forceDatabaseStorage = value; }
        }

        public AbstractDocumentThumbnailStorage GetThumbnailDataWithoutCache()
        {
            return this.thumbnailData.FetchWithValue(true);
        }

        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            new DocumentService();
            List<BaseActionType> actions = new List<BaseActionType>();
            FolderPermission folderPermission = FolderPermission.None;
            // Built once and shared by the View and Download actions; the document type serves as
            // the extension and a null file name becomes an empty string.
            FileInfoData fid = new FileInfoData() { FileExtension = documentType, FileName = this.documentFileName ?? "" };
            // Without a folder the permission stays None, so only details, the public/private
            // toggle and the URL action are offered.
            if (EntityFolderID != null)
            {
                // The permission is looked up under a system context for the calling user's
                // account.
                folderPermission = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), EntityFolderID, userContext.GetAccount().AccountID);
            }
            actions.Add(new OpenEntityDetailsAction(this, GetEntityId()));
            // Only the toggle leading to the opposite of the current state is shown.
            if (IsPublic)
            {
                actions.Add(new SimpleAction("Mark Document Private", "Marks Document Private", "Manage", MarkDocumentPrivate));
            }
            else
            {
                actions.Add(new SimpleAction("Mark Document Public", "Marks Document Public", "Manage", MarkDocumentPublic));
            }
            
            // The URL action is added for every user, whatever their folder permission.
            actions.Add(new GetStringAction("Get Document URL", null, "Manage", null, "Document Direct URL", "URL", DocumentService.Instance.GetDocumentDataURL(userContext, this.documentID, null), GetTextType.LongText) {OkActionName = "DONE", CancelActionName = null});
            
            // Each flag counts only when its bit is set in the combined permission.
            bool canView = FolderPermission.CanView == (FolderPermission.CanView & folderPermission);
            bool canEdit = FolderPermission.CanEdit == (FolderPermission.CanEdit & folderPermission);
            bool canDelete = FolderPermission.CanDelete == (FolderPermission.CanDelete & folderPermission);
            
            // Primary documents get rename, view, download, update, thumbnail and move actions;
            // archived versions get a different set below.
            if (DocumentReferenceID == null)
            {
                if (canEdit)
                {                    
                    actions.Add(new GetStringAction("Rename", 
                                            "To rename document", 
                                            "Update", 
                                            DocumentService.Instance.RenameDocument, 
                                            "Rename Document", 
                                            "Name", 
                                            this.EntityName, 
                                            GetTextType.RequiredText) {OkActionName = "RENAME DOCUMENT", CancelActionName = null, RefreshScope = ActionRefreshScope.Self});
                }

                if (canView)
                {
                    // View is offered only when the type found by extension says to open it
                    // internally; an unknown type gives no View action.
                    DocumentType docType = DocumentService.Instance.GetDocumentTypeByExtension(UserContextHolder.GetCurrent(), this.DocumentType);
                    bool viewInternal = docType?.OpenInInternalViewer ?? false;
                    if (viewInternal)
                    {
                        actions.Add(new OpenFileAction("View", 
                                            "Opens the document file for viewing", 
                                            DocumentService.Instance.GetDocumentData) {AllowGroupActions = false, FileInfo = fid, DisplayType = ActionDisplayType.Primary});
                    }

                    actions.Add(new DownloadFileAction("Download", 
                                            "Downloads the document file", 
                                            DocumentService.Instance.GetDocumentData, 
                                            fid)
                    {
                        SuggestFileName = true, DisplayType = ActionDisplayType.Primary, AllowGroupActions = false, RefreshScope = ActionRefreshScope.None, IsDefaultGridAction = true, ClientActionId = "f6011de0-e6de-4314-970a-5798b476d50e"
                    });
                }

                if (canEdit)
                {
                    actions.Add(new GetFileAction("Update", 
                                            "Updates the document file", 
                                            "Update", 
                                            UpdateDocument, 
                                            null, 
                                            "Upload Document Version", 
                                            "Pick file to upload", 
                                            true) {AllowGroupActions = false, DisplayType = ActionDisplayType.Secondary, OkActionName = "UPDATE", CancelActionName = null});
                    
                    actions.Add(new GetFileAction("Add Thumbnail", 
                                            "Adds thumbnail", 
                                            "Update", 
                                            AddThumbnailToDocument, 
                                            null, 
                                            "Add Thumbnail", 
                                            "Pick file to add thumbnail", 
                                            true) {Filter = FileFilter.Images, OkActionName = "SAVE THUMBNAIL", CancelActionName = null});

                    // Moving to another folder needs both edit permission and membership of the
                    // designer or admin group.
                    if (AccountUtility.IsInDesignerOrAdminGroup(userContext))
                    {
                        actions.Add(new MoveEntityToFolderAction(DocumentID, typeof(Document).FullName, "Update", "Moves to a folder", "SYSTEM/KNOWLEDGE BASE"));
                    }
                }
            }
            else
            {
                // For archived versions even opening and downloading require edit permission.
                if (canEdit)
                {
                    actions.Add(new OpenFileAction("Open Archived Document", 
                                            "Opens the archived document file for viewing", 
                                            DocumentService.Instance.GetDocumentData));
                    
                    actions.Add(new DownloadFileAction("Download Archived Document", 
                                            "Downloads the archived document file", 
                                            DocumentService.Instance.GetDocumentData, 
                                            fid));
                }

                if (canDelete)
                {
                    actions.Add(new YesNoAction("Remove Archived Document", 
                                            "Removes the archived document",
                                            DocumentService.Instance.DeleteDocument,
                                            "Remove archived document",
                                            "Are you sure you want to remove this archived document?"));
                                            
                }

                if (canEdit)
                {
                    actions.Add(new GetStringAction("UnArchive", 
                                            "Converts the archived document into a new document",
                                            DocumentService.Instance.UnArchive,
                                            "UnArchive",
                                            "Name of the new document",
                                            null,
                                            GetTextType.ShortText) {OkActionName = "UNARCHIVE DOCUMENT", CancelActionName = null});
                }
            }
            
            return actions.ToArray();
        }

        /// <summary>
        /// The entity id argument is not read; the change is made on this instance and saved.
        /// </summary>
        private void MarkDocumentPublic(AbstractUserContext usercontext, string entityid)
        {
            this.IsPublic = true;
            DocumentService.Instance.Save(usercontext, this);
        }

        private void MarkDocumentPrivate(AbstractUserContext usercontext, string entityid)
        {
            this.IsPublic = false;
            DocumentService.Instance.Save(usercontext, this);
        }

        private void AddThumbnailToDocument(AbstractUserContext usercontext, string entityid, FileData fileData)
        {
            DocumentService.Instance.AddThumbnailToDocument(usercontext, entityid, fileData);
        }

        /// <summary>
        /// Forwards the uploaded file to the service as a new version of the document with that id.
        /// </summary>
        static void UpdateDocument(AbstractUserContext user, string id, FileData fileData)
        {
            DocumentService.Instance.UpdateDocument(user, id, fileData, true);
        }

        public override void AfterDelete()
        {
            // The base delete runs first, then the archived versions are removed.
            base.AfterDelete();
            DeleteDocumentStorage();
        }

        void DeleteDocumentStorage()
        {
            // only do the "delete versions" logic for primary documents
            if (this.DocumentReferenceID == null)
            {
                log.Debug("fetching versions. DocumentID = '{0}'", documentID);
                // Versions are looked up by this document's id.
                Document[] versions = DocumentService.Instance.GetArchivedDocumentData(UserContextHolder.GetCurrent(), documentID);
                if (versions != null)
                {
                    log.Debug("{0} versions were found", versions.Length);
                    log.Debug("deleting versions. DocumentID = '{0}'", documentID);
                    foreach (Document version in versions)
                    {
                        // A null entry stops the loop with an exception, so the versions after it
                        // are not deleted.
                        if (version == null)
                        {
                            throw new LoggedException("null Document entity was fetched");
                        }
                        log.Debug("deleting Document = '{0}'", version.DocumentID);
                        try
                        {
                            // The first failing delete is rethrown with the version's id and ends
                            // the loop.
                            DocumentService.Instance.Delete(UserContextHolder.GetCurrent(), version.DocumentID);
                        }
                        catch (Exception ex)
                        {
                            throw new LoggedException(String.Format("error deleting document '{0}'", version.DocumentID), ex);
                        }
                    }
                }
            }
        }

        public bool ImportObject()
        {
            return true;
        }

        public bool ConsiderObjectModified(EntityHeaderData data)
        {
            // Documents whose id contains ".preview" are never treated as modified on import;
            // every other document always is.
            if (documentID.Contains(".preview"))
            {
                return false;
            }

            return true;
        }

        public override TextSearchLevel GetTextSearchLevel()
        {
            return TextSearchLevel.Primary;
        }

        /// <summary>
        /// Stored with the text field converter and hidden from the property editor.
        /// </summary>
        [PropertyHidden]
        [ORMField(typeof(TextFieldConverter))]
        [WritableValue]
        public string SearchContents { get; set; }

        /// <summary>
        /// No thumbnail or full image is ever provided, even when HasThumbnail is true; only the
        /// icon below is returned.
        /// </summary>
        public ImageInfo GetThumbnailImage() => null;
        public ImageInfo GetFullImage() => null;
        public ImageInfo GetIcon()
        {
            return PlatformEntityImageProvision.GetEntityIcon("document");
        }

        public override PlatformEntityDetails GetDetails() => new DocumentDetails(this);
    }

    /// <summary>
    /// This class is the base for document thumbnail data, with methods to read the data.
    /// </summary>
    [ORMEntity]
    [Writable]
    [Exportable]
    public abstract class AbstractDocumentThumbnailStorage : BaseORMEntity
    {
        /// <summary>
        /// Set only through writing or loading, since the public property has no setter.
        /// </summary>
        [ORMPrimaryKeyField]
        [WritableValue]
        private string documentThumbnailStorageId;

        public string DocumentThumbnailStorageID => documentThumbnailStorageId;

        public abstract FileData GetFileData();
        public abstract FileInfoData GetFileInfo();
    }

    /// <summary>
    /// This class provides a wrapper around the document thumbnail data that will be stored in the entity system.
    /// </summary>
    [ORMEntity(ORMCachePolicy.DoNotCache, ORMCacheUpdatePolicy.DoNotCache)]
    [Writable]
    [Exportable]
    public class DocumentThumbnailDBStorage : AbstractDocumentThumbnailStorage
    {
        /// <summary>
        /// The thumbnail bytes are kept in the row itself, and the entity is never cached.
        /// </summary>
        [ORMField]
        [WritableValue]
        private byte[] thumbnailData;
        [ORMField]
        [WritableValue]
        private string fileName;

        public byte[] ThumbnailData
        {
            get { return this.thumbnailData; }
            set { this.thumbnailData = value; }
        }
        public string FileName
        {
            get { return this.fileName; }
            set { this.fileName = value; }
        }

        public override FileData GetFileData()
        {
            return new FileData(FileName, thumbnailData);
        }

        public override FileInfoData GetFileInfo()
        {
            // The length is the byte count of the stored array.
            return new FileInfoData() { FileName = FileName, Length = thumbnailData.Length };
        }
    }

    /// <summary>
    /// This class references a document thumbnail that is stored on disk in the document directory.
    /// </summary>
    [ORMEntity("document_thumbnail_filestorage", OldNameWasDefault=true)]
    [Writable]
    [Exportable]
    public class DocumentThumbnailFileStorage : AbstractDocumentThumbnailStorage
    {
        private static Log log = new Log("Document");

        [ORMField]
        [WritableValue]
        private string relativeFileName;
        [ORMField]
        [WritableValue]
        private string fileName;

        public string RelativeFileName
        {
            get { return this.relativeFileName; }
            set { this.relativeFileName =  value; }
        }

        public string FileName
        {
            get { return this.fileName; }
            set { this.fileName = value; }
        }

        public override FileData GetFileData()
        {
            // The path is the module's base directory combined with the stored relative name.
            string thumbnailFilePath = Path.Combine(DocumentModuleSettings.GetSettings().BaseDirectory, relativeFileName);

            log.Debug("reading content from {0}", thumbnailFilePath);

            // The whole file is read into memory at once.
            byte[] documentData = File.ReadAllBytes(thumbnailFilePath);

            return new FileData(FileName, documentData);
        }

        public override FileInfoData GetFileInfo()
        {
            string thumbnailFilePath = Path.Combine(DocumentModuleSettings.GetSettings().BaseDirectory, relativeFileName);

            // Any failure is rethrown as a LoggedException that names the path.
            try
            {
                return new FileInfoData(thumbnailFilePath);
            }
            catch (Exception ex)
            {
                throw new LoggedException(String.Format("error getting info from file '{0}'", thumbnailFilePath), ex);
            }
        }
    }
}
