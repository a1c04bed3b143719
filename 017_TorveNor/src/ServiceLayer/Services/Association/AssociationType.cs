/*
 * Defines the stored association type, a named role that links a "from" entity type (optionally
 * paired with an extension type) to a "to" entity type in the same way. It is persisted through
 * the ORM attributes on its fields, and it can point to an inverse type by ID. FromTypes and
 * ToTypes expand the configured type names into every concrete type and extension pair by
 * reflection, optionally including subclasses. These results are cached until AfterSave clears
 * them. The save and delete hooks keep the folder, the display name, dependent Association rows
 * and AssociationService's type dictionary in step with the stored row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using BaseActionType = TorveNor.ServiceLayer.Actions.BaseActionType;

namespace TorveNor.ServiceLayer.Services.Association
{
    [RestrictEntityFolder("ASSOCIATION TYPE FOLDER")]
    [ORMEntity("association_type", OldName = "entity_association_type")]
    [DataContract]
    [CategoryClassification(0, new[]{"Association Type Information", "Role"})]
    [CategoryClassification(1, new[]{"Association Type Information", "From"})]
    [CategoryClassification(2, new[]{"Association Type Information", "To"})]
    [Writable]
    [Exportable]
    public class AssociationType : AbstractFolderEntity, IExportable
    {
        // Primary key, filled with a new GUID string by the constructor, so an unsaved instance
        // already has an ID that another type can reference through RelatedAssociationType.
        [ORMPrimaryKeyField("association_type_id")]
        [WritableValue()]
        internal string associationTypeID;

        // Holds only the paired type's ID; RelatedAssociationType turns it into an object with an
        // ORM fetch on every read.
        [ORMField("inverse_type_id", typeof(KeyFieldConverter))]
        [WritableValue]
        private string inverseTypeId;
        
        
        [ORMField()]
        [WritableValue()]
        private string roleName;

        [ORMField()]
        [WritableValue()]
        private string relatedToRoleName;
                
        [ORMField("from_type_name")]
        [WritableValue()]
        private string fromTypeName;

        [ORMField("from_extension_type_name")]
        [WritableValue()]
        private string fromExtensionTypeName;

        [ORMField("to_type_name")]
        [WritableValue()]
        private string toTypeName;

        [ORMField("to_extension_type_name")]
        [WritableValue()]
        private string toExtensionTypeName;

        [ORMField("look_for_type_subclasses")]
        [WritableValue()]
        private bool lookForTypeSub;

        [ORMField("look_for_extension_subclasses")]
        [WritableValue()]
        private bool lookForExtensionSub;

        [ORMField("look_from_type_subclasses")]
        [WritableValue()]
        private bool lookFromTypeSub;

        [ORMField("look_from_extension_subclasses")]
        [WritableValue()]
        private bool lookFromExtensionSub;

        // Lazy caches behind FromTypes and ToTypes; they are not ORM fields, and only AfterSave
        // resets them, so changing a type name or subclass flag does not refresh an already built
        // cache.
        private EntityTypeInfo[] fromTypes;
        private EntityTypeInfo[] toTypes;

        [ORMField]
        [WritableValue()]
        private bool exposeActions;

        // Assigns the ID at construction, so even objects that are never saved get a fresh GUID.
        public AssociationType()
        {
            AssociationTypeID = Guid.NewGuid().ToString();
        }

        [PropertyHidden(false)]
        [DataMember()]
        public override string EntityName
        {
            get
            {
                return base.EntityName;
            }
            set
            {
                base.EntityName = value;
            }
        }

        [PropertyHidden(false)]
        [DataMember()]
        public override string EntityDescription
        {
            get
            {
                return base.EntityDescription;
            }
            set
            {
                base.EntityDescription = value;
            }
        }

        [PropertyHidden(false)]
        [DataMember()]
        [ExcludeInDescription]
        public string AssociationTypeID
        {
            get { return associationTypeID; }
            set { associationTypeID = value; }
        }
        
        [DataMember()]
        [PropertyClassification(new [] { "Association Type Information", "Role" }, "Name", 0)]
        [RequiredProperty("Role Name is Required")]
        public string RoleName
        {
            get
            {
                return roleName;
            }
            set
            {
                roleName = value;
            }
        }

        [PropertyClassification(new [] { "Association Type Information" }, "Expose Actions", 1)]
        public bool ExposeActions
        {
            get
            {
                return exposeActions;
            }
            set
            {
                exposeActions = value;
            }
        }

        // The stored entity name is always overwritten with RoleName, so a name set on EntityName
        // directly is lost on save; a type with no folder is placed in the association type folder
        // before the base save runs.
        public override void BeforeSave()
        {
            EntityName = RoleName;
            if (string.IsNullOrEmpty(EntityFolderID))
            {
                EntityFolderID = AssociationTypesFolder.ASSOCIATION_TYPE_FOLDER_ID;
            }
            base.BeforeSave();
        }

        // Clears both type caches and the service's type dictionary after the row is written, so
        // lookups built from the old settings are rebuilt on next use.
        public override void AfterSave()
        {
            base.AfterSave();
            toTypes = null;
            fromTypes = null;
            AssociationService.ResetTypesDictionary();
        }
        
        [DataMember]
        [PropertyHidden]
        public string RelatedToRole
        {
            get { return relatedToRoleName; }
            set { relatedToRoleName = value; }
        }

        [DataMember]
        [PropertyHidden]
        [ExcludeInDescription]
        public AssociationType RelatedAssociationType
        {
            get
            {
                // Null, empty or whitespace IDs mean no inverse; otherwise a new object is fetched
                // on each access, so changes made to a returned instance are not seen by later
                // reads unless it is saved.
                if (string.IsNullOrWhiteSpace(inverseTypeId))
                {
                    return null;
                }
                return new ORM<AssociationType>().Fetch(inverseTypeId);
            }
            // Stores only the ID of the given type, so linking works before either type is saved
            // because both IDs come from their constructors; a type assigned to itself stores its
            // own ID.
            set
            {
                if (value == null)
                {
                    inverseTypeId = null;
                    return;
                }
                inverseTypeId = value.AssociationTypeID;
            }
        }

        [DataMember()]
        [TypeListEditor()]
        [PropertyClassification(new [] { "Association Type Information", "From" }, "From Type Name", 1)]
        public string FromTypeName 
        {
            get { return fromTypeName; }
            set { fromTypeName = value; }
        }

        [DataMember()]
        [PropertyClassification(new [] { "Association Type Information", "From" }, "Look For SubClasses", 2)]
        [PropertyHiddenByValue("FromTypeName", null, true)]
        public bool LookFromTypeSubclasses
        {
            get { return lookFromTypeSub; }
            set { lookFromTypeSub = value; }
        }

        [DataMember()]
        [TypeListEditor(typeof(AbstractEntityExtensionData))]
        [PropertyClassification(new [] { "Association Type Information", "From" }, "From Extension Type Name", 3)]
        public string FromExtensionTypeName
        {
            get { return fromExtensionTypeName; }
            set { fromExtensionTypeName = value; }
        }

        [DataMember()]
        [PropertyClassification(new [] { "Association Type Information", "From" }, "Look For SubClasses", 4)]
        [PropertyHiddenByValue("FromExtensionTypeName", null, true)]
        public bool LookFromExtensionSubclasses
        {
            get { return lookFromExtensionSub; }
            set { lookFromExtensionSub = value; }
        }
        
        [ExcludeInDescription]
        public EntityTypeInfo [] FromTypes
        {
            get
            {
                // The null-coalescing assignment builds the array once and then reuses it.
                return fromTypes ?? (fromTypes = GetFromTypes());
            }
        }
        
        // Resolves FromTypeName by full name and returns an empty array if it is blank or cannot
        // be resolved; otherwise it yields one entry per type name, or per type and extension pair
        // when an extension is configured.
        private EntityTypeInfo[] GetFromTypes()
        {
            EntityTypeInfo [] types = new EntityTypeInfo[0];
            if (string.IsNullOrWhiteSpace(FromTypeName))
            {
                return types;
            }
            Type fromType = TypeUtilities.FindTypeByFullName(FromTypeName, true);
            if (fromType == null)
            {
                return types;
            }
            // With the subclass flag set, the names come from FindAllPublicTypes on the resolved
            // type; without it, only the configured name is used as typed.
            string [] allFromTypeNames = LookFromTypeSubclasses ? TypeUtilities.FindAllPublicTypes(fromType).Select(t => t.FullName).ToArray() : new [] { FromTypeName };
                                                                            
            // With no extension name, each entry carries just the entity type name and no
            // extension.
            if (string.IsNullOrEmpty(FromExtensionTypeName))
            {
                types =  allFromTypeNames.Select(fromTypeName => new EntityTypeInfo{EntityTypeName = fromTypeName}).ToArray();
            }
            else
            {
                Type fromExtensionType = TypeUtilities.FindTypeByFullName(FromExtensionTypeName, true);
                // If an extension name is given but cannot be resolved, types stays the empty
                // array, so the result is empty rather than falling back to the plain type names.
                if (fromExtensionType != null)
                {
                    string [] allFromExtensionTypeNames = LookFromExtensionSubclasses ? TypeUtilities.FindAllPublicTypes(fromExtensionType).
                        Select(t => t.FullName).ToArray() : new [] { FromExtensionTypeName };
                                                                
                    // Cross product of both name lists: for example, 3 from-type names and 2
                    // extension names give 6 entries, each naming one type and one extension.
                    types = allFromTypeNames.SelectMany(fromTypeName => allFromExtensionTypeNames, 
                        (fromTypeName, fromExtensionTypeName) => new EntityTypeInfo{EntityTypeName = fromTypeName, ExtensionTypeName = fromExtensionTypeName}).ToArray();
                }
            }
            return types;
        }

        
        [DataMember()]
        [TypeListEditor()]
        [PropertyClassification(new [] { "Association Type Information", "To" }, "To Type Name", 5)]
        public string ToTypeName
        {
            get { return toTypeName; }
            set { toTypeName = value; }
        }

        [DataMember()]
        [PropertyClassification(new [] { "Association Type Information", "To" }, "Look For SubClasses", 6)]
        [PropertyHiddenByValue("ToTypeName", null, true)]
        public bool LookForTypeSubclasses
        {
            get { return lookForTypeSub; }
            set { lookForTypeSub = value; }
        }

        [DataMember()]
        [TypeListEditor(typeof(AbstractEntityExtensionData))]
        [PropertyClassification(new [] { "Association Type Information", "To" }, "To Extension Type Name", 7)]
        public string ToExtensionTypeName
        {
            get { return toExtensionTypeName; }
            set { toExtensionTypeName = value; }
        }

        [DataMember()]
        [PropertyClassification(new [] { "Association Type Information", "To" }, "Look For SubClasses", 8)]
        [PropertyHiddenByValue("ToExtensionTypeName", null, true)]
        public bool LookForExtensionSubclasses
        {
            get { return lookForExtensionSub; }
            set { lookForExtensionSub = value; }
        }

        [ExcludeInDescription]
        public EntityTypeInfo [] ToTypes
        {
            get
            {
                // Same lazy caching as FromTypes, reset together with it in AfterSave.
                return toTypes ?? (toTypes = GetToTypes());
            }
        }
        
        // Mirrors GetFromTypes for the "to" side, using the ToTypeName, ToExtensionTypeName and
        // LookFor... flags, including the empty result when the extension name cannot be resolved.
        private EntityTypeInfo[] GetToTypes()
        {
            EntityTypeInfo [] types = new EntityTypeInfo[0];
            if (string.IsNullOrWhiteSpace(ToTypeName))
            {
                return types;
            }
            Type toType = TypeUtilities.FindTypeByFullName(ToTypeName, true);
            if (toType == null)
            {
                return types;
            }
            string [] allToTypeNames = LookForTypeSubclasses ? TypeUtilities.FindAllPublicTypes(toType).Select(t => t.FullName).ToArray() : new [] { ToTypeName };
                                                                            
            if (string.IsNullOrEmpty(ToExtensionTypeName))
            {
                types = allToTypeNames.Select(toTypeName => new EntityTypeInfo{EntityTypeName = toTypeName}).ToArray();
            }
            else
            {
                Type toExtensionType = TypeUtilities.FindTypeByFullName(ToExtensionTypeName, true);
                if (toExtensionType != null)
                {
                    string [] allToExtensionTypeNames = LookForExtensionSubclasses ? TypeUtilities.FindAllPublicTypes(toExtensionType).
                        Select(t => t.FullName).ToArray() : new [] { ToExtensionTypeName };
                                                                
                    types = allToTypeNames.SelectMany(toTypeName => allToExtensionTypeNames, 
                        (toTypeName, toExtensionTypeName) => new EntityTypeInfo{EntityTypeName = toTypeName, ExtensionTypeName = toExtensionTypeName}).ToArray();
                }
            }
            return types;
        }

        // The types argument is not consulted; the only action offered is Edit, and only when the
        // caller's account can administrate this type's folder, otherwise the array is empty.
        public override BaseActionType [] GetActions(AbstractUserContext userContext, EntityActionType [] types)
        {
            List<BaseActionType> result = new List<BaseActionType>();
            if (FolderPermissionHelper.VerifyAccountPermission(EntityFolderID, userContext.GetAccount(), FolderPermission.CanAdministrate))
            {
                result.Add(new EditEntityAction(typeof(AssociationType), "Edit Association Type", "Edits Association Type"));
            }
            return result.ToArray();
        }
        
        // For a RoleName of "Owner", this returns "Add Owner Association".
        public string GetActionName()
        {
            return "Add " + RoleName + " Association";
        }

        // Deletes every Association row whose association_type_id matches this type before the
        // dictionary is reset; the inverse type and its associations are left untouched.
        public override void BeforeDelete()
        {
            base.BeforeDelete();
            ORM<Association> orm = new ORM<Association>();
            // The key converter is applied to the ID in the condition, just as the ORMField on
            // inverseTypeId applies it to that column.
            Association [] associations = orm.Fetch(new FieldWhereCondition("association_type_id", QueryMatchType.Equals, associationTypeID){FieldConverter = new KeyFieldConverter()}); 
            if (associations != null)
            {
                foreach (Association association in associations)
                {
                    orm.Delete(association);
                }
            }
            AssociationService.ResetTypesDictionary();
        }

        // Exports the inverse type alongside this one when an ID is set; a self-related type
        // returns itself; the entities argument is not used.
        public IORMEntity [] GetExportEntities(IORMEntity [] entities)
        {
            AssociationType inverseType = RelatedAssociationType;
            if (inverseType != null)
            {
                return new IORMEntity[] { inverseType };
            }
            return new IORMEntity[0];
        }
    }
}
