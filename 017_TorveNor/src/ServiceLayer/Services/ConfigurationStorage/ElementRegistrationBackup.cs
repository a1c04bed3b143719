/*
 * Creates and restores archived copies of element registrations kept in per-registration history
 * folders. CreateBackup makes sure a history folder exists, runs the
 * CreateElementRegistrationBackup stored procedure, fetches the new record by the id it returns,
 * and then tells the registration's IBackup object about it. CreateCheckpoint does the same and
 * also copies the ".preview" document into an archived document for the new record. RestoreBackup
 * works the other way: it checks that the record is an Archive inside a history folder, finds the
 * live registration that owns that folder, and saves the archived data and preview back through
 * ConfigurationStorageService. GetElementRegistrationByActiveDate picks the newest snapshot
 * created before a given time.
 */
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    public static class ElementRegistrationBackup
    {
        public static ElementRegistration CreateCheckpoint(AbstractUserContext userContext, string registrationId, string checkpointName, string comment)
        {
            // Checkpoints are backups that also carry the preview image; the checkpoint name
            // becomes part of the preview document's name.
            return CreateBackupWithPreview(userContext, registrationId, checkpointName, comment);
        }

        private static Log log = new Log("Element Registration Backup");

        private static ElementRegistration CreateBackupWithPreview(AbstractUserContext userContext, string registrationId, string checkpointName, string  comment = null)
        {
            // The lookup happens before the try block, so a missing registration surfaces as a
            // plain ArgumentException rather than a LoggedException.
            var er = elementReistrationORM.Fetch(registrationId);
            if (er == null)
            {
                throw new ArgumentException("Element registration not found.", "registrationId");
            }

            // Any failure while creating the backup or copying the preview is wrapped in a
            // LoggedException. The backup record may already exist in the database when a later
            // preview step fails.
            try
            {
                ElementRegistration createdER = CreateBackup(userContext, er, checkpointName, comment);
                // The preview is located by the convention registration id plus ".preview", the
                // same id RestoreBackup uses to read it back.
                if (er.HasPreview)
                {
                    var doc = EntityServiceHelper.GetByID(DocumentService.Instance, userContext, er.ComponentRegistrationId + ".preview");
                    if (doc != null)
                    {
                        FileData docFile = (doc.Data == null) ? null : doc.Data.GetFileData();
                        FileData thumbFile = (doc.ThumbnailData == null) ? null : doc.ThumbnailData.GetFileData();
                        // The preview is copied only when both the image and its thumbnail have
                        // non-empty contents. Otherwise the checkpoint is created without a
                        // preview document and no error is raised.
                        if (docFile != null && thumbFile != null && docFile.Contents != null && thumbFile.Contents != null && docFile.Contents.Length > 0 && thumbFile.Contents.Length > 0)
                        {
                            Document.Document checkpointDoc = new Document.Document();
                            checkpointDoc.EntityFolderID = createdER.EntityFolderID;
                            // Naming the document after the new record's id lets later lookups,
                            // such as RestoreBackup, find the preview from the backup record
                            // alone.
                            checkpointDoc.DocumentID = createdER.ComponentRegistrationId + ".preview";
                            checkpointDoc.EntityName = checkpointDoc.DocumentName = String.Format("{0} - Preview Image", checkpointName);
                            checkpointDoc.DocumentType = DocumentService.GetDocumentType("png", true).Extension;
                            // The copied preview is marked archived, with the current account and
                            // time, to match the archived registration it belongs to.
                            checkpointDoc.Archived = true;
                            checkpointDoc.ArchivedBy = userContext.GetAccount().EntityName;
                            checkpointDoc.ArchivedDate = DateUtilities.Now();
                            // The document is saved before its content and thumbnail are attached,
                            // because those two calls address it by DocumentID.
                            DocumentService.Instance.Save(userContext, checkpointDoc);
                            DocumentService.Instance.UpdateDocument(userContext, checkpointDoc.DocumentID, docFile);
                            DocumentService.Instance.AddThumbnailToDocument(userContext, checkpointDoc.DocumentID, thumbFile);
                        }
                    }
                }
            
                return createdER;
            }
            catch (Exception ex)
            {
                throw new LoggedException("Error creating checkpoint", ex);
            }
        }

        public static ElementRegistration CreateBackup(AbstractUserContext userContext, string registrationId, string checkpointName = null, string comment = null, string newId = null)
        {
            var er = elementReistrationORM.Fetch(registrationId);
            if (er == null)
            {
                throw new ArgumentException("Element registration not found.", "registrationId");
            }

            return CreateBackup(userContext, er, checkpointName, comment, newId);
        }

        /// <summary>
        /// newId and newConfigDataId are passed to the stored procedure as-is, and null values
        /// reach it as null parameters.
        /// </summary>
        public static ElementRegistration CreateBackup(AbstractUserContext userContext, ElementRegistration registration, string checkpointName = null, string comment = null, string newId = null, string newConfigDataId = null)
        {
            // Make sure the registration has a history folder.
            string historyFolderId = registration.HistoryFolderID;

            // A history folder is created only for a registration with an id. Without an id, the
            // method throws below unless HistoryFolderID was already set.
            if (!String.IsNullOrEmpty(registration.ComponentRegistrationId))
            {
                // The folder is also recreated when the stored id points to a folder that no
                // longer exists. The new id is used locally and is not written back to the
                // registration here.
                if (String.IsNullOrEmpty(historyFolderId) || !FolderService.Instance.Exists(userContext, historyFolderId))
                {
                    historyFolderId = FolderService.Instance.CreateHistoryFolder(userContext, registration.ComponentRegistrationId, typeof(ElementRegistration).FullName, typeof(HistoryFolderBehavior).FullName);
                }
            }

            if (String.IsNullOrEmpty(historyFolderId))
            {
                throw new InvalidOperationException("Could not get history folder for ElementRegistration with ID='" + registration?.ComponentRegistrationId + "'");
            }

            ExecuteStoredProcedureWithReturn ser_back = new ExecuteStoredProcedureWithReturn("CreateElementRegistrationBackup",
                new ProcedureParam("element_registration_id", registration.ComponentRegistrationId),
                new ProcedureParam("checkpoint", checkpointName),
                new ProcedureParam("comment", comment),
                new ProcedureParam("new_comp_id", newId),
                new ProcedureParam("new_config_data_id", newConfigDataId),
                new ProcedureParam("modified_by", userContext.GetAccount().EmailAddress));

            DynamicORM dynamicOrm = new DynamicORM();
            var queryResult = dynamicOrm.RunQuery(ser_back);
            // The new record's id is read from the first cell of the first result table, and that
            // record is then loaded through the ORM.
            string beId = queryResult.Tables[0].Rows[0].ItemArray[0] as string;
            var createdER = elementReistrationORM.Fetch(beId);

            // The IBackup object is notified only when the behavior type implements
            // IBackupBehavior, and only when GetObject returns an instance.
            if (registration.GetBehaviorType() is IBackupBehavior)
            {
                IBackup currentBackup = registration.GetObject<IBackup>(false);
                if (currentBackup != null)
                    currentBackup.BackupCreated(createdER);
            }

            return createdER;
        }

        private static ORM<ElementRegistration> elementReistrationORM = new ORM<ElementRegistration>();

        /// <summary>
        /// Restores a backup in the history folder into the system.
        /// </summary>
        public static void RestoreBackup(AbstractUserContext userContext, string registrationId)
        {
            try
            {
                // Every failure in this block, including the checks below, is rethrown as a
                // LoggedException that wraps the original.
                ORM<ElementRegistration> orm = new ORM<ElementRegistration>();
                //only allows you to restore elements of type archive                
                var backupER = orm.Fetch(registrationId);
                // Only records carrying the Archive element type can be restored.
                if (!backupER.ElementAttribute.Contains(ElementType.Archive))
                    throw new InvalidOperationException("Specified element registration is not an archive.");

                var backupFolder = backupER.GetFolder();
                var historyFolderBehavior = (backupFolder != null) ? backupFolder.GetFolderBehavior() as HistoryFolderBehavior : null;
                // The backup has to sit in a history folder whose behavior is a
                // HistoryFolderBehavior; this is how the live owner is found.
                if (backupFolder == null || !backupFolder.IsHistoryFolder() || historyFolderBehavior == null)
                    throw new InvalidOperationException("Specified element registration is not in a history folder.");

                // The live registration is searched for in the history folder's parent folder,
                // matching on the HistoryFolderID that points back here. SingleOrDefault throws if
                // more than one registration matches.
                var registration = (GetByFolderId(userContext, backupFolder.EntityFolderID) ?? new ElementRegistration[0]).SingleOrDefault(er => er != null && er.HistoryFolderID == backupFolder.FolderID);
                if (registration == null)
                    throw new InvalidOperationException("Could not find attached element registration.");

                //pass the byte stream of the backup data file to the ConfigurationStorage method 
                byte[] contents = backupER.GetData();
                // Both preview arrays stay null when the backup has no preview document. The
                // thumbnail is read only when the document reports one.
                byte[] previewThumbBytes = null;
                byte[] previewBytes = null;
                if (backupER.HasPreview)
                {
                    var previewDoc = EntityServiceHelper.GetByID(DocumentService.Instance, userContext, backupER.ComponentRegistrationId + ".preview");
                    if (previewDoc != null)
                    {
                        if (previewDoc.HasThumbnail)
                            previewThumbBytes = previewDoc.ThumbnailData.GetFileData().Contents;

                        previewBytes = previewDoc.Data.GetFileData().Contents;
                    }
                }

                ConfigurationStorageService.SaveWithHistory(userContext, registration, contents, previewThumbBytes, previewBytes, true);
                ConfigurationStorageService.AddCommentToHistoryFolder(userContext, "Restored from Backup", string.Format("Restored from Backup {0}", registration.Name), backupFolder.FolderID);

                // The backup is fetched again after the save, so the BackupRestored callback
                // receives the record's current state.
                backupER = orm.Fetch(registrationId);
                var backup = backupER.GetObject<IBackup>(false);
                if (backup != null)
                {
                    backup.BackupRestored(backupER);
                }
            }
            catch (Exception ex)
            {
                throw new LoggedException("Error restoring configuration data from backup.", ex);
            }
        }

        /// <summary>
        /// A folder behavior, if present, decides which registrations belong to the folder. An
        /// unknown folder id yields an empty array instead of null.
        /// </summary>
        private static ElementRegistration[] GetByFolderId(AbstractUserContext userContext, string folderID)
        {
            var folder = FolderService.Instance.GetByID(userContext, folderID);
            if (folder == null) return new ElementRegistration[0];
            var behavior = folder.GetFolderBehavior();
            if (behavior != null)
            {
                return behavior.GetFolderObjects<ElementRegistration>(folder, false, true);
            }
            return folder.GetEntitiesOfType<ElementRegistration>();
        }

        /// <summary>
        /// Returns the current registration unless it was modified after forDate. In that case it
        /// returns the newest history snapshot created strictly before forDate, and falls back to
        /// the current one if there is none. Example: modified at 10:00, snapshots at 08:00 and
        /// 09:00, forDate 09:30 gives the 09:00 snapshot.
        /// </summary>
        internal static ElementRegistration GetElementRegistrationByActiveDate(string elementRegistrationId, DateTime forDate)
        {
            if (!String.IsNullOrEmpty(elementRegistrationId))
            {
                var er = BaseORMEntity.Fetch<ElementRegistration>(elementRegistrationId);
                var erModDateTime = er.ModifiedDate;
                if (erModDateTime > forDate)
                {
                    // The history folder lookups run under a system user context, which is
                    // disposed when the block ends.
                    using (DisposableUserContext asSystem = new DisposableUserContext(new SystemUserContext()))
                    {
                        if (FolderService.Instance.HasHistoryFolder(asSystem, elementRegistrationId, typeof(ElementRegistration).FullName))
                        {
                            string historyFolderId = FolderService.Instance.GetHistoryFolderId(asSystem, elementRegistrationId, typeof(ElementRegistration).FullName);

                            if (!String.IsNullOrEmpty(historyFolderId))
                            {
                                var snapshotList = Folder.Folder.GetEntitiesInFolder<ElementRegistration>(historyFolderId);

                                if (snapshotList != null && snapshotList.Length != 0)
                                {
                                    var previousSnapshots = snapshotList.Where(s => s.CreatedOnDate < forDate);

                                    if (previousSnapshots.Any())
                                    {
                                        return previousSnapshots.OrderByDescending(el => el.CreatedOnDate).First();

                                    }
                                }
                            }
                        }
                    }
                }
                return er;
            }

            // A null or empty id gives null.
            return null;
        }
    }
}
