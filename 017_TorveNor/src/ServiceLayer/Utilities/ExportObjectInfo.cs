/*
 * Serializable metadata snapshot of one exported entity, built from the entity itself. The base
 * constructor takes the key from the ORM primary-key attribute, copies name and modification data
 * for AbstractEntity instances, records the runtime type names and looks up the owning module
 * through ModuleResource. The second constructor also records which entity pulled this one into
 * the export.
 */
using TorveNor.Data.ORMapper;
using System;
using System.Runtime.Serialization;
using RenroNix;

namespace TorveNor.ServiceLayer.Utilities
{
    [DataContract]
    public class ExportObjectInfo //contains metadata about a particular exported object
    {
        public ExportObjectInfo(IORMEntity entity)
        {
            this.EntityID = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(entity);
            // Other IORMEntity types leave EntityName, ModifiedBy and ModifiedOn null.
            if (entity is AbstractEntity)
            {
                var ent = (AbstractEntity)entity;
                this.EntityName = ent.EntityName;
                this.ModifiedBy = ent.ModifiedBy;
                this.ModifiedOn = ent.ModifiedDate;
            }
            this.TypeName = entity.GetType().FullName;
            this.ShortTypeName = entity.GetType().Name;
            // ModuleName stays null when no module resource matches the key and full type name.
            ModuleResource modRes = ModuleResource.GetModuleResources(this.EntityID, entity.GetType().FullName);
            if (modRes != null)
                this.ModuleName = modRes.ModuleName;
        }

        public ExportObjectInfo(IORMEntity entity, string includedByEntityID, string includedByEntityName) : this(entity)
        {
            this.IncludedByEntityID = includedByEntityID;
            this.IncludedByEntityName = includedByEntityName;
        }

        [DataMember]
        public string EntityID { get; set; }
        [DataMember]
        public string EntityName { get; set; }
        [DataMember]
        public string TypeName { get; set; }
        [DataMember]
        public string ModifiedBy { get; set; }
        [DataMember]
        public string ShortTypeName { get; set; }
        [DataMember]
        public Nullable<DateTime> ModifiedOn { get; set; }
        [DataMember]
        public string ModuleName { get; set; }
        [DataMember]
        public string IncludedByEntityID { get; set; }
        [DataMember]
        public string IncludedByEntityName { get; set; }
    }
}
