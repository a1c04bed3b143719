using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;

using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.ImportExport
{
    /// <summary>
    /// Receives exceptions raised while importing an entity into a folder.
    /// </summary>
    public interface IImportExceptionHandler
    {
        /// <summary>
        /// The entity argument is the one that failed.
        /// </summary>
        void HandleImportException(Exception ex, string folderId, IORMEntity entity);
    }

    /// <summary>
    /// A service Contract for Import and Export Entity
    /// </summary>
    [ServiceContract]
    public interface IImportExportService : IAuthenticatedService
    {
        /// <summary>
        /// Exports an entity, and all it's child entities into a FileData.
        /// </summary>
        /// <param name="userContext">Context user requesting export.</param>
        /// <param name="entityID">The id of the entity to export</param>
        /// <param name="includeSubEntities">Whether to include all children of the entity (example: an ExtensibleFolder includes all sub entities)</param>
        /// <param name="moduleName">Whether the export is being initiated from a module export action (sets ContextEntry which is used during import)</param>
        /// <param name="requiresApproval">Deprecated</param>
        /// <returns>An array of bytes in FileData format.</returns>
        [OperationContract]
        FileData ExportEntity(AbstractUserContext userContext, string entityID, bool includeSubEntities, string moduleName, bool requiresApproval, bool changedEntitiesOnly);

        /// <summary>
        /// Export a single entity to the privatestorage on the server (file name of entity ID).
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="entityID"></param>
        /// <param name="includeSubEntities"></param>
        /// <param name="moduleName"></param>
        /// <param name="requiresApproval"></param>
        /// <returns></returns>
        [OperationContract]
        String ExportEntityToServer(AbstractUserContext userContext, string entityID, bool includeSubEntities, string moduleName, bool requiresApproval, bool changedEntitiesOnly);

        /// <summary>
        /// Exports multiple entities, and all it's child entities into a single FileData.
        /// </summary>
        /// <param name="userContext">Context user requesting export.</param>
        /// <param name="entityIDs">Array of entity ids to export</param>
        /// <param name="includeSubEntities">Whether to include all children of every entity exported</param>
        /// <param name="moduleName">Whether the export is being initiated from a module export action (sets ContextEntry which is used during import)</param>
        /// <param name="requiresApproval">Deprecated</param>
        /// <returns>An array of bytes in FileData format.</returns>
        [OperationContract]
        FileData ExportEntities(AbstractUserContext userContext, String[] entityIDs, bool includeSubEntities, string moduleName, bool requiresApproval, bool changedEntitiesOnly);

        /// <summary>
        /// Export a list of entities to the private storage on the server (file name sent in by client)
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="entityIDs"></param>
        /// <param name="includeSubEntities"></param>
        /// <param name="moduleName"></param>
        /// <param name="requiresApproval"></param>
        /// <returns></returns>
        [OperationContract]
        Services.FileReference.FileReference ExportEntitiesAndGetFileReference(AbstractUserContext userContext, String[] entityIDs, bool includeSubEntities, string moduleName, bool requiresApproval, bool changedEntitiesOnly);

        /// <summary>
        /// Multi-entity form of ExportEntityToServer. Returns the stored file's reference string.
        /// </summary>
        [OperationContract]
        String ExportEntitiesToServer(AbstractUserContext userContext, String[] entityIDs, bool includeSubEntities, string moduleName, bool requiresApproval, bool changedEntitiesOnly);

        /// <summary>
        /// Retrieves all info about an entity to be exported: the name, type, etc. Does not return an actual export file.
        /// </summary>
        /// <param name="userContext">Context user requesting data.</param>
        /// <param name="entityId">Entity to check</param>
        /// <param name="changedEntitiesOnly">Whether to return changed entities only</param>
        /// <returns>array of info about entities</returns>
        [OperationContract]
        ExportObjectInfo[] GetExportEntityObjectInfo(AbstractUserContext userContext, string entityId, bool changedEntitiesOnly);

        /// <summary>
        /// Retrieves all info about a list of entities to be exported: the name, type, etc. Does not return an actual export file.
        /// </summary>
        /// <param name="userContext">Context user requesting data.</param>
        /// <param name="entityIDs">Entities to check</param>
        /// <param name="changedEntitiesOnly">Whether to return changed entities only</param>
        /// <returns></returns>
        [OperationContract]
        ExportObjectInfo[] GetExportEntitiesObjectInfo(AbstractUserContext userContext, String[] entityIDs, bool changedEntitiesOnly);

        /// <summary>
        /// Processes all an import xml file or some other .transfer format into child class information. Then calls
        /// static create and import methods.
        /// </summary>
        /// <param name="userContext">The user context.</param>
        /// <param name="data">Array of bytes</param>
        /// <returns></returns>
        [OperationContract]
        void ImportEntity(AbstractUserContext userContext, byte[] data);


        /// <summary>
        /// Imports into the given parent folder and returns the result.
        /// </summary>
        [OperationContract]
        ImportResult ImportEntityInFolder(AbstractUserContext userContext, byte[] data, String parentFolderID);

        /// <summary>
        /// Imports a single file.
        /// </summary>
        [OperationContract]
        void ImportFromFile(AbstractUserContext userContext, FileData fileData);

        /// <summary>
        /// Imports the contents of a zipped file.
        /// </summary>
        [OperationContract]
        void ImportFromZip(AbstractUserContext userContext, FileData fileData);

        /// <summary>
        /// Processes all import files in list and packages into child class information. Then calls
        /// static create and import methods.
        /// </summary>
        /// <param name="usercontext">The usercontext.</param>
        /// <param name="files">List of import files</param>
        /// <returns></returns>
        [OperationContract]
        ImportResult Import(AbstractUserContext usercontext, FileData[] files, string parentFolderId, ImportOptions importOptions);

        /// <summary>
        /// Gets the info about entities in file.
        /// </summary>
        /// <param name="userCon">The user context.</param>
        /// <param name="fileContents">The file contents.</param>
        /// <returns></returns>
        [OperationContract]
        ImportableEntityInfo[] GetInfoAboutEntitiesInFile(AbstractUserContext userCon, byte[] fileContents);


        /// <summary>
        /// Calls AttachToProject on the passed Entity
        /// </summary>
        /// <param name="userCon">UserContext</param>
        /// <param name="entityId">Unique Id of entity that is being attached to project</param>
        /// <param name="projectName">The name of the project we attached to</param>
        [OperationContract]
        void AttachToProject(AbstractUserContext userCon, string entityId, string projectName);
    }

    /// <summary>
    /// Interface for import/exporting.
    /// </summary>
    public interface IPortable
    {
        /// <summary>
        /// Called by generic importer after IORMEntity.ImportEntity() is called.
        /// </summary>
        void ImportCompleted();

        /// <summary>
        /// Called by generic importer after IORMEntity HasImportedEntityBeenModified() is called.
        /// </summary>
        void EditCompleted();

        /// <summary>
        /// Should return true if the entity has been modified since the import
        /// </summary>
        /// <returns></returns>
        bool IsModified();
    }


    /// <summary>
    /// The options specific to the dialog import action.
    /// </summary>
    public enum ImportOptions
    {
        /// <summary>
        /// If parent doesn't exist, then import in the current folder.
        /// </summary>
        ImportInCurrentFolderIfParentMissing,

        /// <summary>
        /// Import all Records in the current folder.
        /// </summary>
        ImportAllInCurrentFolder,        

        /// <summary>
        /// If parent doesn't exist, then import in the Root folder.
        /// </summary>
        ImportInRootFolderIfParentMissing,
    }


    /// <summary>
    /// Outcome of an import. The members are numbered by position.
    /// </summary>
    public enum ImportResults
    {
        /// <summary>
        /// Returned when an entity was imported.
        /// </summary>
        Imported,

        /// <summary>
        /// Returned when passed approval existed and has been deleted.
        /// </summary>
        NotNecessary,

        /// <summary>
        /// Import succeeded, but a restart is needed before the change applies.
        /// </summary>
        ImportedNeedsRestart
    }

    /// <summary>
    /// Rules for how modified entities's imports should be handled
    /// </summary>
    public enum ImportRules
    {
        /// <summary>
        /// Exception on Modified Entities
        /// </summary>
        ThrowErrorOnModified,

        /// <summary>
        /// Log Modified Entities
        /// </summary>
        LogModified,

        /// <summary>
        /// Ignore Modified Entities
        /// </summary>
        IgnoreModified,

        /// <summary>
        /// Ignore Modified Entities and Create as a System Entity
        /// </summary>
        IgnoreModifiedAndImportAsSystem
    }

    /// <summary>
    /// Exports change depending on this type.
    /// </summary>
    public enum TypeInclusion
    {
        /// <summary>
        /// Members are numbered by position.
        /// </summary>
        Type, ShortTypeName, None
    }

    /// <summary>
    /// How sub-entities are handled on export.
    /// </summary>
    public enum ExportSubEntitiesOptions
    {
        /// <summary>
        /// Exported together with the parent.
        /// </summary>
        Include,
        /// <summary>
        /// Left out.
        /// </summary>
        Exclude,
        /// <summary>
        /// Exported separately.
        /// </summary>
        Separately
    }
}
