/*
 * Exports and imports entities as a service. On export, each entity's header record is looked up;
 * for a single ID it can also be found by searching folder entity types. EntitySerializer then
 * writes files into an export history folder, and the result is returned as a server path, a zip
 * FileData or an expiring file reference. On import, an ObjectsImporter is built and given files
 * or zips between StartImport and FinishImport, and its collected error messages are reported. The
 * static importHandler is set through RegisterImportExceptionHandler, shared by every instance and
 * passed to the importers built by ImportFromFile, ImportFromZip and Import.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Text.Json;
using System.Text.Json.Serialization;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.FileReference;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Replay;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.ImportExport
{
    /// <summary>
    /// ServiceKnownType lists the extra types the WCF data contract serializer must recognise when
    /// they appear in this service's messages.
    /// </summary>
    [ServiceKnownType(typeof(ImportValidationIssue))]
    [ServiceKnownType(typeof(ImportSessionEntity))]
    [ServiceKnownType(typeof(ExportDescription))]
    [UserDesignerSecurityCheck]
    [RecordReplay]
    [HoldEvents]
    [RegisterUser]
    [AutoRegisterService("ImportExportService", typeof (IImportExportService))]
    public class ImportExportService : AuthenticatedService, IImportExportService
    {
        /// <summary>
        /// Shared by all instances and all calls. It stays null until
        /// RegisterImportExceptionHandler runs, and each later registration replaces the previous
        /// handler.
        /// </summary>
        private static IImportExceptionHandler importHandler;

        private static Log log = new Log("Service Layer");

        /// <summary>
        /// The current instance of the service.
        /// </summary>
        public static IImportExportService Instance => TorveNor.Utilities.ServicesHolder.GetService<IImportExportService>(() => new ImportExportService());

        #region ImportExportService Members

        /// <summary>
        /// Zips whatever ExportEntityToServer returns, which may be a single .decObj file path or
        /// the whole history folder path. The zip is named after the entity ID, e.g. "abc.zip".
        /// </summary>
        public FileData ExportEntity(AbstractUserContext userContext, string entityID, bool includeSubEntities, string moduleName, bool requiresApproval, bool changedEntitiesOnly)
        {
            string folderURL = ExportEntityToServer(userContext, entityID, includeSubEntities, moduleName,requiresApproval, changedEntitiesOnly);
            return EntitySerializer.CreateZipFileForExportedFolder(entityID + ".zip", folderURL);
        }

        /// <summary>
        /// Returns a path on the server rather than file contents, so ExportEntity and other
        /// callers can decide how to package it.
        /// </summary>
        public string ExportEntityToServer(AbstractUserContext userContext, string entityID, bool includeSubEntities, string moduleName, bool requiresApproval, bool changedEntitiesOnly)
        {
            DynamicORM dORM = new DynamicORM();
            if (entityID == null)
            {
                throw new ArgumentNullException(nameof(entityID));
            }

            EntityHeaderData entity = (EntityHeaderData)dORM.Fetch(typeof(EntityHeaderData), entityID);
            // With no header row, each public AbstractFolderEntity subtype that implements
            // IDoNotIndexEntity is tried in turn. The first one that loads the ID wins and is
            // wrapped in a new header.
            if (entity == null)
            {
                Type[] folderEntityTypes = TypeUtilities.FindAllPublicTypes(typeof(AbstractFolderEntity));
                AbstractFolderEntity folderEntity = null;
                foreach (Type type in folderEntityTypes)
                {
                    if (typeof(IDoNotIndexEntity).IsAssignableFrom(type))
                    {
                        if (dORM.Fetch(type, entityID) is AbstractFolderEntity abstractFolderEntity)
                        {
                            folderEntity = abstractFolderEntity;
                            break;
                        }
                    }
                }

                // The ID matched neither a header nor any of the tried folder entity types.
                if (folderEntity == null)
                {
                    throw new EntityNotFoundException(string.Format("Entity '{0}' was not found", entityID)) {EntityID = entityID};
                }

                entity = new EntityHeaderData(folderEntity);
            }
            log.Debug("exporting entity id : {0}, type : {1}", entityID, entity.TypeName);
            string historyPath = EntitySerializer.ExportEntitiesToServer(entity.TypeName, entityID, includeSubEntities, moduleName, requiresApproval, changedEntitiesOnly);

            // Only .decObj files directly in the history folder are considered when choosing a
            // single file to return.
            string[] files = Directory.GetFiles(historyPath,"*.decObj");
            if (files is { Length: > 0 })
            {
                // Export file names hold the key without hyphens, so the key is stripped the same
                // way before matching. For example, key "1a-2b" matches any file whose path
                // contains "1a2b".
                string idInFileName = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(entity).Replace("-", "");
                string singleFile = files.FirstOrDefault(fs => fs.Contains(idInFileName));
                if (singleFile != null) { return singleFile; }
                // Second choice is a file whose full path starts with the history folder plus the
                // entity's short type name. If neither match succeeds, the first file found is
                // returned.
                singleFile = files.FirstOrDefault(fs => fs.StartsWith(Path.Combine(historyPath, entity.ShortTypeName)));

                if (singleFile != null) { return singleFile; }
                return files[0];

            }

            // No .decObj file was written, so the caller gets the folder itself.
            return historyPath;
        }


        /// <summary>
        /// Every multi-entity export uses the same zip name, "mutipleexport.zip", whatever IDs are
        /// passed.
        /// </summary>
        public FileData ExportEntities(AbstractUserContext userContext, string[] entityIDs, bool includeSubEntities, string moduleName, bool requiresApproval, bool changedEntitiesOnly)
        {
            string folderURL = ExportEntitiesToServer(userContext, entityIDs, includeSubEntities, moduleName, requiresApproval, changedEntitiesOnly);
            return EntitySerializer.CreateZipFileForExportedFolder("mutipleexport.zip", folderURL);
        }

        //used by compare, files need to be written for history, so just write a server file for the download
        public FileReference.FileReference ExportEntitiesAndGetFileReference(AbstractUserContext userContext, string[] entityIDs, bool includeSubEntities, string moduleName, bool requiresApproval, bool changedEntitiesOnly)
        {
            // The export files remain in the history folder. Only the zipped copy is stored as a
            // downloadable file reference.
            string folderURL = ExportEntitiesToServer(userContext, entityIDs, includeSubEntities, moduleName, requiresApproval, changedEntitiesOnly);
            
            string zipFileName = "mutipleexport.zip";
            FileData fileData = EntitySerializer.CreateZipFileForExportedFolder(zipFileName, folderURL);
            return GetFileReferenceFromFileData(zipFileName, fileData);
        }

        internal static FileReference.FileReference GetFileReferenceFromFileData(string zipFileName, FileData fileData)
        {
            // Written as the system user under temp/ImportExport and set to expire two hours after
            // the current local time.
            return FileReferenceService.Instance.WriteExpiringFile(new SystemUserContext(),
                    zipFileName,
                    new[] {"temp", "ImportExport"},
                    fileData.Contents,
                    DateTime.Now.AddHours(2));
        }

        /// <summary>
        /// IDs with no header record are skipped without error, so an array of unknown IDs still
        /// produces a history folder with no files in it. Unlike ExportEntityToServer, there is no
        /// fallback search over folder entity types.
        /// </summary>
        public string ExportEntitiesToServer(AbstractUserContext userContext, string[] entityIDs, bool includeSubEntities, string moduleName, bool requiresApproval, bool changedEntitiesOnly)
        {
            DynamicORM dORM = new DynamicORM();
            if (entityIDs == null)
            {
                throw new ArgumentNullException(nameof(entityIDs));
            }
            List<FileInfo> fileList = new List<FileInfo>();
            foreach (string id in entityIDs)
            {
                EntityHeaderData entity = (EntityHeaderData) dORM.Fetch(typeof(EntityHeaderData), id);
                if (entity != null)
                {
                fileList.AddRange(EntitySerializer.ExportEntities(entity.TypeName, id, includeSubEntities, moduleName, requiresApproval, changedEntitiesOnly));
            }
            }
            // All files from all IDs are moved together, so one history folder holds the whole
            // batch and its path is returned.
            return EntitySerializer.MoveFilesToExportHistoryFolder(fileList.ToArray());
        }

        /// <summary>
        /// Lists what an export of this one entity would contain. It throws when the entity has no
        /// header record.
        /// </summary>
        public ExportObjectInfo[] GetExportEntityObjectInfo(AbstractUserContext userContext, string entityID, bool changedEntitiesOnly)
        {
            if (entityID == null)
            {
                throw new ArgumentNullException(nameof(entityID));
            }

            DynamicORM dORM = new DynamicORM();
            EntityHeaderData entity = (EntityHeaderData)dORM.Fetch(typeof(EntityHeaderData), entityID);
            if (entity == null)
            {
                throw new EntityNotFoundException(string.Format("Entity '{0}' was not found", entityID)) {EntityID = entityID};
            }
            return EntitySerializer.GetExportObjectInfo(entity.TypeName, entityID, changedEntitiesOnly);
        }

        public ExportObjectInfo[] GetExportEntitiesObjectInfo(AbstractUserContext userContext, string[] entityIDs, bool changedEntitiesOnly)
        {
            // An empty array is rejected with ArgumentNullException just as null is.
            if (entityIDs == null || entityIDs.Length == 0)
            {
                throw new ArgumentNullException(nameof(entityIDs));
            }
            var list = new List<ExportObjectInfo>();
            // Headers are loaded in one fetch. IDs with no header add nothing to the result.
            var datas = new ORM<EntityHeaderData>().Fetch(entityIDs);
            foreach (var d in datas)
            {
                list.AddRange(EntitySerializer.GetExportObjectInfo(d.TypeName, d.Id, changedEntitiesOnly));
            }
            return list.ToArray();
        }

        /// <summary>
        /// Builds an assignment that is shown at login and filed in the import assignments folder.
        /// Its handler carries the raw entity bytes and target folder, so the import can be carried
        /// out once the assignment is approved.
        /// </summary>
        private static Assignment BuildApprovalAssignment(string entityID, byte[] entityData, string assignmentName,
            string entityName, string description, string folderId)
        {
            Assignment assignment = new Assignment()
            {
                BringUpOnLogin = true,
                AssignmentId = Guid.NewGuid().ToString(),
            };
            // With no assignment name given, the entity name is used, e.g. "Orders" gives "Approve
            // Orders Import".
            assignment.EntityName = assignmentName ?? string.Format("Approve {0} Import", entityName);
            assignment.EntityDescription = description;
            assignment.EntityFolderID = "SYSTEM/IMPORTING/IMPORT ASSIGNMENTS";
            ImportAssignmentHandler importAssignmentHandler = new ImportAssignmentHandler(entityID, entityData, folderId, entityName);
            // see if there's a preview to send also
            var previewDoc = EntityServiceHelper.GetByID(DocumentService.Instance, new SystemUserContext(), entityID + ".preview");
            importAssignmentHandler.NewPreviewFile = previewDoc?.Data?.GetFileData();

            assignment.Handler = importAssignmentHandler;
            return assignment;
        }

        /// <summary>
        /// StartImport must come before any Add call and FinishImport after the last one. The same
        /// order holds in every import method here.
        /// </summary>
        public void ImportFromFile(AbstractUserContext userContext, FileData fileData)
        {
            ObjectsImporter objectImporter = new ObjectsImporter{ImportHandler = importHandler};
            objectImporter.StartImport();
            objectImporter.AddObjectsFromFileData(fileData, null);
            objectImporter.FinishImport();
        }

        public void ImportFromZip(AbstractUserContext userContext, FileData fileData)
        {
            ObjectsImporter objectImporter = new ObjectsImporter {ImportHandler = importHandler};
            objectImporter.StartImport();
            objectImporter.AddObjectsFromZip(fileData, null);
            objectImporter.FinishImport();
        }

        /// <summary>
        /// Files whose names end in ".zip", in any letter case, are read as archives. Every other
        /// file is read as one serialized object file.
        /// </summary>
        public ImportResult Import(AbstractUserContext usercontext, FileData[] files, string parentFolderId,
            ImportOptions importOptions)
        {
            try
            {
            ObjectsImporter objectImporter = new ObjectsImporter();
            objectImporter.ImportHandler = importHandler;
            objectImporter.ParentFolderId = parentFolderId;
            objectImporter.ImportOptions = importOptions;
            objectImporter.StartImport();

            foreach (FileData fileData in files)
            {
                if (fileData.FileName.ToLower().EndsWith(".zip"))
                {
                    objectImporter.AddObjectsFromZip(fileData, null);
                }
                else
                {
                    objectImporter.AddObjectsFromFileData(fileData, null);
                }
            }

            objectImporter.FinishImport();
            // Errors the importer collected without throwing are passed back in the result instead
            // of failing the call.
            return new ImportResult(ImportResults.Imported, parentFolderId, objectImporter.ErrorMessageList.ToArray());

        }
            catch (Exception ex)
            {
                // Any exception is logged as a warning and turned into a result whose only message
                // is the exception text, so the caller gets a result rather than a fault.
                log.Warn(ex, "Import Error");
                return new ImportResult(ImportResults.Imported, parentFolderId, new string[]{ex.Message});
            }
        }

        /// <summary>
        /// Raw bytes are wrapped under a fixed placeholder file name. This method assigns no
        /// ImportHandler.
        /// </summary>
        public void ImportEntity(AbstractUserContext userContext, byte[] data)
        {
            
            FileData fileData = new FileData("tempFile.dat", data);
            
            ObjectsImporter objectImporter = new ObjectsImporter();
            objectImporter.StartImport();
            objectImporter.AddObjectsFromFileData(fileData, null);
            objectImporter.FinishImport();

        }

        /// <summary>
        /// Parent folder and options are set after StartImport but before any objects are added.
        /// ImportInCurrentFolderIfParentMissing lets objects whose parent folder does not exist be
        /// placed in parentFolderId.
        /// </summary>
        public ImportResult ImportEntityInFolder(AbstractUserContext userContext, byte[] data, string parentFolderId)
        {
            try
            {
            FileData fileData = new FileData("tempFile.dat", data);
            ObjectsImporter objectImporter = new ObjectsImporter();
            objectImporter.StartImport();
            objectImporter.ParentFolderId = parentFolderId;
            objectImporter.ImportOptions = ImportOptions.ImportInCurrentFolderIfParentMissing;
            objectImporter.AddObjectsFromFileData(fileData, null);
            objectImporter.FinishImport();
            return new ImportResult(ImportResults.Imported, parentFolderId, objectImporter.ErrorMessageList.ToArray());
        }
            catch (Exception ex)
            {
                log.Warn(ex, "Import Error");
                return new ImportResult(ImportResults.Imported, parentFolderId, new string[] { ex.Message } );
            }
        }

        /// <summary>
        /// Renames a folder that is not yet stored so that no other non-deleted folder in the same
        /// parent folder has the same name. A folder whose ID already exists is left as it is.
        /// </summary>
        private static void MakeFolderUnique(Folder.Folder folder)
        {
            DynamicORM dORM = new DynamicORM();

            bool folderAlreadyExists;
            if (folder.FolderID != null)
            {
                folderAlreadyExists = dORM.Exists(folder.GetType(), folder.FolderID);
                if (folderAlreadyExists)
                {
                    return; 
                }
            }
            string folderName = folder.EntityName;
           
            // Suffixes are built from the original name each time, not added on top of each other.
            // If "Reports" is taken it becomes "Reports(0)"; if that is also taken, "Reports(1)".
            int counter = 0;

            bool folderExists;
            do
            {
                // Counts rows in the same parent folder, with a different folder ID, the candidate
                // name and not logically deleted. Any count above zero means the name is taken.
                folderExists = dORM.RunQueryForCount(new SimpleSelectStatement("entity_folder",
                    new AbstractWhereSet[]
                    {
                        new AndWhereSet(new WhereCondition[]
                        {
                            new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, folder.EntityFolderID)
                            {
                                // need this for how the DB structure is, otherwise it tries to get from tags in the ObejctionReference conversion  
                                FieldConverter = new KeyFieldConverter() 
                            },
                            new FieldWhereCondition("folder_id", QueryMatchType.DoesNotEqual, folder.FolderID)
                            {
                                // need this for how the DB structure is, otherwise it tries to get from tags in the ObejctionReference conversion  
                                FieldConverter = new KeyFieldConverter() 
                            },
                            new FieldWhereCondition("entity_name", QueryMatchType.Equals, folderName),
                            LogicalDeleteHelper.GetDeletedWhere(null)
                        })
                    }, new List<string>())) > 0;
                if (folderExists)
                {
                    folderName = folder.EntityName + "(" + counter++ + ")";
                }
            } while (folderExists);

            folder.EntityName = folderName;
        }

        #endregion

        /// <summary>
        /// Stores the handler in the static field, so it applies to every later import made through
        /// ImportFromFile, ImportFromZip or Import on any instance.
        /// </summary>
        public void RegisterImportExceptionHandler(IImportExceptionHandler handler) => importHandler = handler;
        
        
        
        /// <summary>
        /// Deserializes the bytes with EntitySerializer and returns one info entry per entity, in
        /// the order the entities were read.
        /// </summary>
        public ImportableEntityInfo[] GetInfoAboutEntitiesInFile(AbstractUserContext userCon, byte[] fileContents)
        {
            var objects = EntitySerializer.ImportEntities(fileContents);

            List<ImportableEntityInfo> infos = new List<ImportableEntityInfo>();
            
            foreach (var o in objects.Entities)
            {
                infos.Add(CreateImportableEntityInfoFromIORMEntity(o));
            }

            return infos.ToArray();
        }

        private static ImportableEntityInfo CreateImportableEntityInfoFromIORMEntity(IORMEntity entity)
        {
            // Entities that are not folder entities are described only by their ToString text and
            // runtime type name.
            if (entity is not AbstractFolderEntity folderEntity)
            {
                return new ImportableEntityInfo(entity.ToString(), entity.GetType().ToString());
            }

            // Folder entities also report their primary key, parent folder ID and description, so
            // callers can see where each would be placed.
            var info = new ImportableEntityInfo(folderEntity.EntityName);
            var id = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(folderEntity);
            info.ID = id;
            info.TypeName = folderEntity.GetType().ToString();
            info.ParentFolderID = folderEntity.EntityFolderID;
            info.Description = folderEntity.EntityDescription;
            return info;
        }
        
        // import entity into module
        public void AttachToProject(AbstractUserContext userCon, string entityId, string projectName)
        {
            // A missing ID or project name makes this return quietly. An ID that matches no entity
            // throws.
            if (string.IsNullOrEmpty(entityId) || string.IsNullOrEmpty(projectName)) return;

            AbstractEntity entity = AbstractEntity.GetEntityById(entityId);
            if (entity == null)
            {
                throw new EntityNotFoundException($"Entity '{entityId}' was not found")
                    {EntityID = entityId};
            }

            // The entity is wrapped as module data and attached to the module named by
            // projectName.
            ExportModuleData modData = new ExportModuleData(entity);
            ImportExportSteps.AttachToModule(modData, projectName);
        }

        // called when a project is saved with an attaching primary type
        internal static void AttachToEntityProject(string projectEntityId, string entityId)
        {
            // Unlike AttachToProject, empty arguments here throw instead of being ignored.
            if (string.IsNullOrEmpty(projectEntityId)) throw new ArgumentNullException(nameof(projectEntityId));
            if (string.IsNullOrEmpty(entityId)) throw new ArgumentNullException(nameof(entityId));

            var moduleRes = RenroNix.ModuleResource.GetModuleResources(projectEntityId);
            // The attach happens only when the project has module resources with a non-empty
            // module name. It runs through the service instance under the current user context.
            if (moduleRes != null && !string.IsNullOrEmpty(moduleRes.ModuleName))
            {
                Instance.AttachToProject(UserContextHolder.GetCurrent(), entityId, moduleRes.ModuleName);
            }
        }
    }

    /// <summary>
    /// Only members marked DataMember are serialized when this type is sent to clients.
    /// </summary>
    [DataContract]
    public class ImportableEntityInfo
    {
        public ImportableEntityInfo(){}

        public ImportableEntityInfo(string id, string type) {  }

        public ImportableEntityInfo(string name)
        {
            Name = name;
        }

        [DataMember]
        public string ParentFolderID { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string ID { get; set; }

        [DataMember]
        public string TypeName { get; set; }

        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Holds nested entries. This code never sets it, so it stays null for entries built here.
        /// </summary>
        [DataMember]
        public ImportableEntityInfo[] Children { get; set; }
    }
}
