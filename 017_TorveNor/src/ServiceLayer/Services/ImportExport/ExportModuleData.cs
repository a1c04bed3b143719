using System;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.ImportExport
{
    /// <summary>
    /// Names one entity to put in a module export: its key, its type and its display name.
    /// ModuleName is set once the entity is attached to a module.
    /// </summary>
    [DataContract]
    public class ExportModuleData
    {
        private IORMEntity exportObject;

        public ExportModuleData()
        {
        }

        public ExportModuleData(IORMEntity entity)
        {
            exportObject = entity;
            Id = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(entity, true);
            ClassName = entity.GetType().FullName;
            Name = entity is AbstractEntity ? (entity as AbstractEntity).EntityName : entity.ToString();
        }

        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string ClassName { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string ModuleName { get; set; }

        /// <summary>
        /// Null when ClassName names no known type.
        /// </summary>
        public Type ClassType
        {
            get { return string.IsNullOrEmpty(ClassName) ? null : TypeUtilities.FindTypeByFullName(ClassName, false); }
        }

        /// <summary>
        /// The entity itself; after the data has crossed the wire it is fetched again by type and
        /// id on first read.
        /// </summary>
        public IORMEntity ExportObject
        {
            get
            {
                if (exportObject == null && ClassType != null && Id != null)
                {
                    exportObject = new DynamicORM().Fetch(ClassType, Id);
                }
                return exportObject;
            }
        }
    }
}
