/*
 * Extension data records attached to another entity: each row keys itself by extensionID and
 * points at its owner through entityID, with the owner's type fixed by an
 * ExtensionForTypeAttribute on the concrete subclass. GetEntity loads the owner through DynamicORM
 * once and caches it, and the folder properties read that cached owner. Saving stamps the owner's
 * type name first and afterwards touches the owner's ModifiedDate.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer
{
    [ORMEntity]
    [DataContract]
    [Writable]
    public abstract class AbstractEntityExtensionData : BaseORMEntityWithLogicalDelete
    {
        [ORMPrimaryKeyField]
        [WritableValue]
        private string extensionID;
        [TorveNor.Data.ORMapper.ORMField(typeof(KeyFieldConverter)), WritableValue]
        [TorveNor.Data.ORMapper.ORMFieldIndex("entity_id_INDEX")]
        private string entityID;
        [ORMField, WritableValue]
        private string entityTypeName;


        /// <summary>
        /// Each concrete extension decides whether users may set it.
        /// </summary>
        public abstract bool IsUserSettable { get; }

        [PropertyHidden]
        public Type ExtensionForType
        {
            get {
                // Reads the attribute from the runtime type, so a subclass without the attribute
                // throws on every access, including during BeforeSave and GetEntity.
                return ExtensionForTypeAttribute.Of(this.GetType()) == null
                    ? throw new MissingExtensionForTypeAttributeException(
                        Translation.Translate("Type")+" " + this.GetType()
                        + " " + Translation.Translate("is a AbstractEntityExtensionData type but does not define its ExtensionForType with a")
                        + " [ExtensionForTypeAttribute]")
                    : ExtensionForTypeAttribute.Of(this.GetType()).EntityType;
            }
        }

        public virtual void OwningEntitySaving(AbstractEntity entity)
        {

        }

        internal void ClearCachedEntity()
        {
            cachedEntity = null;
        }

        internal AbstractEntity cachedEntity;
        /// <summary>
        /// A null result is not cached, so a missing owner is fetched again on each call;
        /// ClearCachedEntity forces the next call to reload.
        /// </summary>
        public AbstractEntity GetEntity()
        {
            if (cachedEntity != null)
            {
                return cachedEntity;
            }

            DynamicORM orm = new DynamicORM();
            cachedEntity = (AbstractEntity)orm.Fetch(this.ExtensionForType, entityID, false);
            return cachedEntity;
        }

        public T GetEntity<T>() where T : AbstractEntity
        {
            AbstractEntity abstractEntity = GetEntity();
            // The cast throws InvalidCastException when the owner is not a T; only a missing owner
            // gives null.
            return abstractEntity == null ? null : (T) abstractEntity;
        }


        public bool HasFolderData
        {
            // Repeated GetEntity calls hit the cache once the owner is found.
            get { return GetEntity() != null && GetEntity() is AbstractFolderEntity; }
        }

        public string FolderFullPath
        {
            get
            {
                if (GetEntity() != null && GetEntity() is AbstractFolderEntity)
                {
                    return (GetEntity() as AbstractFolderEntity).ContainingFolderFullPath;
                }

                return null;
            }
        }

        public string FolderName
        {
            get
            {
                if (GetEntity() != null && GetEntity() is AbstractFolderEntity)
                {
                    return (GetEntity() as AbstractFolderEntity).ContainingFolderName;
                }

                return null;
            }
        }

        [DataMember, PropertyHidden]
        public virtual string ExtensionId
        {
            get { return extensionID; }
            set { extensionID = value; }
        }

        [DataMember, PropertyHidden]
        public virtual string EntityId
        {
            get { return entityID; }
            set { entityID = value; }
        }

        [DataMember, PropertyHidden]
        public string EntityTypeName
        {
            get { return entityTypeName; }
            set { entityTypeName = value; }
        }

        public override void BeforeSave()
        {
            if (this.ExtensionForType != null)
            {
                // Rewrites the stored name only when it is absent or different, e.g. a row saved
                // under another full name gets the current one.
                if (this.EntityTypeName == null || this.ExtensionForType.FullName != this.EntityTypeName)
                {
                    this.EntityTypeName = this.ExtensionForType.FullName;
                }
            }
            base.BeforeSave();
        }

        public virtual BaseActionType[] GetEntityActions(BaseActionType[] proposedActions, EntityActionType[] types)
        {
            return proposedActions;
        }

        public override void AfterSave()
        {
            AbstractEntity entity = this.GetEntity();
            if (entity != null)
            {
                // Skips the write when the owner was modified within the last second: modified at
                // 10:00:00.5 with now at 10:00:02 gives 10:00:01.5 < 10:00:02, so it updates;
                // modified at 10:00:01.5 gives 10:00:02.5, so it does not.
                if (entity.ModifiedDate.AddSeconds(1) < DateUtilities.Now())
                {
                    entity.ModifiedDate = DateUtilities.Now();
                    // Stores the owner with "ModifiedDate" named as the field, before
                    // base.AfterSave runs.
                    new ORM<AbstractEntity>().Store(entity, false, false, "ModifiedDate");
                }
            }

            base.AfterSave();
        }
    }
}
