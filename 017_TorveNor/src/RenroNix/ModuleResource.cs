using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using RenroNix.Modules;
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;

namespace RenroNix
{
    /// <summary>
    /// Records that an entity, or a script or xml file, belongs to a module (project), stored
    /// through the ORM. File resources keep the check-sum of the installed file; entity resources
    /// keep the repository revision and the dates of the last upload and download.
    /// </summary>
    [ORMEntity]
    [DataContract]
    public class ModuleResource : BaseORMEntity
    {
        [ORMPrimaryKeyField]
        string id;
        [ORMField]
        ResourceType type;
        [ORMField]
        string moduleName;
        [ORMField]
        string entityId;
        [ORMField]
        string typeName;
        [ORMField]
        string entityName;
        [ORMField]
        string entityLogicalTypeName;
        [ORMField]
        string fileName;
        [ORMField]
        string overrideFileName;
        [ORMField]
        string checkSum;
        [ORMField]
        string revisionId;
        [ORMField]
        DateTime? lastDateUpload;
        [ORMField]
        DateTime? lastDateDownload;

        [DataMember]
        public string Id { get { return id; } set { id = value; } }
        [DataMember]
        public ResourceType Type { get { return type; } set { type = value; } }
        [DataMember]
        public string ModuleName { get { return moduleName; } set { moduleName = value; } }
        [DataMember]
        public string EntityId { get { return entityId; } set { entityId = value; } }
        [DataMember]
        public string TypeName { get { return typeName; } set { typeName = value; } }
        [DataMember]
        public string EntityName { get { return entityName; } set { entityName = value; } }
        [DataMember]
        public string EntityLogicalTypeName { get { return entityLogicalTypeName; } set { entityLogicalTypeName = value; } }
        [DataMember]
        public string FileName { get { return fileName; } set { fileName = value; } }
        // When set, the entity is exported under this file name instead of FileName.
        [DataMember]
        public string OverrideFileName { get { return overrideFileName; } set { overrideFileName = value; } }
        [DataMember]
        public string CheckSum { get { return checkSum; } set { checkSum = value; } }
        [DataMember]
        public string RevisionId { get { return revisionId; } set { revisionId = value; } }
        [DataMember]
        public DateTime? LastDateUpload { get { return lastDateUpload; } set { lastDateUpload = value; } }
        [DataMember]
        public DateTime? LastDateDownload { get { return lastDateDownload; } set { lastDateDownload = value; } }

        /// <summary>
        /// Names of all modules that own at least one resource, each once, in order.
        /// </summary>
        public static string[] AllModuleNames
        {
            get
            {
                return EntityCache<ModuleResource>.GetCache().AllEntities
                    .Where(r => r != null && !string.IsNullOrEmpty(r.ModuleName))
                    .Select(r => r.ModuleName)
                    .Distinct()
                    .OrderBy(name => name)
                    .ToArray();
            }
        }

        /// <summary>
        /// The resource of the entity with this id, or null when it belongs to no module.
        /// </summary>
        public static ModuleResource GetModuleResources(string entityId)
        {
            if (string.IsNullOrEmpty(entityId))
                return null;

            return new ORM<ModuleResource>().Fetch(new WhereCondition[]
            {
                new FieldWhereCondition("entity_id", QueryMatchType.Equals, entityId)
            }).FirstOrDefault();
        }

        /// <summary>
        /// The resource of the entity with this id and type, or null when it belongs to no module.
        /// </summary>
        public static ModuleResource GetModuleResources(string entityId, string typeName)
        {
            if (string.IsNullOrEmpty(entityId))
                return null;

            return new ORM<ModuleResource>().Fetch(new WhereCondition[]
            {
                new FieldWhereCondition("entity_id", QueryMatchType.Equals, entityId),
                new FieldWhereCondition("type_name", QueryMatchType.Equals, typeName)
            }).FirstOrDefault();
        }

        public static ModuleResource[] GetAllModuleResources(string moduleName)
        {
            return new ORM<ModuleResource>().Fetch(new WhereCondition[]
            {
                new FieldWhereCondition("module_name", QueryMatchType.Equals, moduleName)
            });
        }

        /// <summary>
        /// Records an installed script or xml file of a module with the check-sum of its content,
        /// so NeedsInstallation can tell when the file changes.
        /// </summary>
        public static void SaveResource(ResourceType type, FileInfo file, string moduleName)
        {
            ModuleResource resource = GetFileResource(type, file.Name, moduleName) ?? new ModuleResource
            {
                Type = type,
                ModuleName = moduleName,
                FileName = file.Name
            };
            resource.CheckSum = CalculateCheckSum(file.FullName);
            new ORM<ModuleResource>().Store(resource);
        }

        /// <summary>
        /// Attaches the entity to the module, or moves it there when it belongs to another one.
        /// </summary>
        public static void SaveResource(ResourceType type, FileInfo file, string moduleName, string entityId, string typeName, string entityName, string entityLogicalTypeName)
        {
            ModuleResource resource = GetModuleResources(entityId, typeName) ?? new ModuleResource
            {
                EntityId = entityId,
                TypeName = typeName
            };
            resource.Type = type;
            resource.ModuleName = moduleName;
            resource.EntityName = entityName;
            resource.EntityLogicalTypeName = entityLogicalTypeName;
            if (file != null)
            {
                resource.FileName = file.Name;
                resource.CheckSum = CalculateCheckSum(file.FullName);
            }
            new ORM<ModuleResource>().Store(resource);
        }

        /// <summary>
        /// True when the file was never installed for the module, or its content changed since.
        /// </summary>
        public static bool NeedsInstallation(ResourceType type, FileInfo file, string moduleName)
        {
            ModuleResource resource = GetFileResource(type, file.Name, moduleName);
            if (resource == null)
                return true;

            return resource.CheckSum != CalculateCheckSum(file.FullName);
        }

        private static ModuleResource GetFileResource(ResourceType type, string fileName, string moduleName)
        {
            return new ORM<ModuleResource>().Fetch(new WhereCondition[]
            {
                new FieldWhereCondition("type", QueryMatchType.Equals, type),
                new FieldWhereCondition("module_name", QueryMatchType.Equals, moduleName),
                new FieldWhereCondition("file_name", QueryMatchType.Equals, fileName)
            }).FirstOrDefault();
        }

        /// <summary>
        /// MD5 of the file content, as base 64.
        /// </summary>
        public static string CalculateCheckSum(string filePath)
        {
            using (MD5 md5 = MD5.Create())
            using (FileStream stream = File.OpenRead(filePath))
            {
                return Convert.ToBase64String(md5.ComputeHash(stream));
            }
        }

        /// <summary>
        /// True unless the entity belongs to a module and its export file there was written after
        /// the entity was last modified. Entities without a modified date count as changed.
        /// </summary>
        public static bool IsChangedAfterLastExport(object entity)
        {
            AbstractEntity abstractEntity = entity as AbstractEntity;
            if (abstractEntity == null)
                return true;

            string entityId = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(entity, false);
            ModuleResource resource = GetModuleResources(entityId, entity.GetType().FullName);
            if (resource == null || string.IsNullOrEmpty(resource.ModuleName))
                return true;

            string path = Path.Combine(ExportDescription.GetLocalExportDirectoryBase().FullName, ModulesHelper.RemoveReservedFileChars(resource.ModuleName));
            FileInfo exported = Directory.Exists(path) ? ExportDescription.GetObjectFileById(entityId, false, path) : null;
            if (exported == null)
                return true;

            return abstractEntity.ModifiedDate.ToUniversalTime() > exported.LastWriteTimeUtc;
        }

        /// <summary>
        /// True unless the entity was synchronized with the repository (uploaded or downloaded)
        /// after it was last modified. Entities without a modified date count as changed.
        /// </summary>
        public static bool IsChangedForRepository(object entity)
        {
            AbstractEntity abstractEntity = entity as AbstractEntity;
            if (abstractEntity == null)
                return true;

            ModuleResource resource = GetModuleResources(ORMPrimaryKeyFieldAttribute.GetKeyOnObject(entity, false), entity.GetType().FullName);
            if (resource == null)
                return true;

            DateTime? lastSync = resource.LastDateUpload;
            if (resource.LastDateDownload.HasValue && (!lastSync.HasValue || resource.LastDateDownload.Value > lastSync.Value))
                lastSync = resource.LastDateDownload;
            if (!lastSync.HasValue)
                return true;

            return abstractEntity.ModifiedDate > lastSync.Value;
        }
    }
}
