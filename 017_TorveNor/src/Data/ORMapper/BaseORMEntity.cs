using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.AuditService;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace TorveNor.Data.ORMapper
{
    /// <summary>
    /// Base of the entities the ORM stores. It keeps the check-sum taken when the entity was read
    /// or saved (IsDirty compares against it), the original field values for change tracking, the
    /// edit-copy flag, and runs the registered IORMEntityEventHandlers around saves and deletes.
    /// </summary>
    [ORMEntity]
    [DataContract]
    [Exportable]
    [Writable]
    public abstract class BaseORMEntity : IORMEntity
    {
        protected BaseORMEntity()
        {
            ProfileObjectCreated();
        }

        /// <summary>
        /// Reports the new entity to the innermost running profile entry while a profile session
        /// captures memory details. Entities the profiler stores itself override it to do nothing.
        /// </summary>
        protected virtual void ProfileObjectCreated()
        {
            if (!TorveNor.Utilities.Profiler.ProfilerService.IsProfilingOn())
                return;
            var session = TorveNor.Utilities.Profiler.ProfilerService.GetLoadedSession();
            if (session != null && session.CaptureMemoryDetails)
            {
                TorveNor.Utilities.Profiler.ProfilerService.GetBottomProfileObject()?.ObjectCreated(GetType().FullName);
            }
        }

        /// <summary>
        /// The ORM skips this member when it copies a refetched entity onto the cached one.
        /// </summary>
        [NoApplyToDirty]
        protected internal bool isEditCopy = false;

        /// <summary>
        /// Set by the ORM while building the entity from its row; AfterRead takes the check-sum
        /// only when it is set.
        /// </summary>
        [NoApplyToDirty]
        protected internal bool runChecksumOnRead = true;

        /// <summary>
        /// Cleared by the ORM for bulk inserts, where no per-row save happened; AfterSave sets it
        /// back.
        /// </summary>
        [NoApplyToDirty]
        protected internal bool runCheckSumAfterSave = true;

        /// <summary>
        /// The primary key the entity was read with; the ORM sets it beside the key itself when it
        /// builds the entity from its row.
        /// </summary>
        [NoApplyToDirty]
        protected internal string pkValueForCache;

        [NoApplyToDirty]
        private bool isNew = true;

        [NoApplyToDirty]
        private byte[] checkSum;

        [NoApplyToDirty]
        private DataPair[] origionalData;

        #region ORM hooks

        public virtual void AfterRead()
        {
            isNew = false;
            if (runChecksumOnRead)
            {
                CalculateInitialCheckSum();
            }
        }

        public virtual void BeforeSave()
        {
            CheckPKChange(GetPrimaryKeyValue(false));
            foreach (IORMEntityEventHandler handler in ORMEntityEventHandlerRegistration.Instance.GetAll(GetType()))
            {
                handler.BeforeSave(this);
            }
        }

        /// <summary>
        /// A key changed on an entity that was read under another key: the caches drop the entry
        /// under the old key, and the new key becomes the one the entity is cached under.
        /// </summary>
        protected virtual void CheckPKChange(string pkValueOnProperty)
        {
            if (pkValueForCache != null && pkValueOnProperty != null && pkValueForCache != pkValueOnProperty)
            {
                EntityCacheHelper.UpdateAllCaches(GetType(), pkValueForCache, UpdateType.Delete, this, null);
                pkValueForCache = pkValueOnProperty;
            }
        }

        public virtual void AfterSave()
        {
            isNew = false;
            if (runCheckSumAfterSave)
            {
                // What was just written is the new baseline for IsDirty.
                CalculateInitialCheckSum();
            }
            runCheckSumAfterSave = true;

            foreach (IORMEntityEventHandler handler in ORMEntityEventHandlerRegistration.Instance.GetAll(GetType()))
            {
                handler.AfterSave(this);
            }
        }

        public virtual void BeforeDelete()
        {
            foreach (IORMEntityEventHandler handler in ORMEntityEventHandlerRegistration.Instance.GetAll(GetType()))
            {
                handler.BeforeDelete(this);
            }
        }

        public virtual void AfterDelete()
        {
            foreach (IORMEntityEventHandler handler in ORMEntityEventHandlerRegistration.Instance.GetAll(GetType()))
            {
                handler.AfterDelete(this);
            }
        }

        #endregion

        #region Check-sum and changes

        public void CalculateInitialCheckSum()
        {
            checkSum = CheckSumHelper.CalculateCheckSum(this);
        }

        public void UpdateCheckSum()
        {
            CalculateInitialCheckSum();
        }

        public bool HasCheckSum()
        {
            return checkSum != null;
        }

        /// <summary>
        /// Without a check-sum nothing is known about the stored state, so the entity counts as
        /// changed.
        /// </summary>
        public virtual bool IsDirty()
        {
            if (checkSum == null)
            {
                return true;
            }
            return !CheckSumHelper.CheckSumEquals(checkSum, CheckSumHelper.CalculateCheckSum(this, false));
        }

        public void SetDirty()
        {
            checkSum = null;
        }

        public virtual bool IsNew()
        {
            return isNew;
        }

        public DataPair[] GetOrigionalData()
        {
            return origionalData;
        }

        public void SetOrigionalData(DataPair[] value)
        {
            origionalData = value;
        }

        /// <summary>
        /// Field values are kept for change descriptions only for types that are audited.
        /// </summary>
        public virtual bool ShouldTrackValues
        {
            get { return DefaultAuditSettings.ShouldAudit(GetType()); }
        }

        #endregion

        public string GetPrimaryKeyValue(bool createIfNull = false)
        {
            DataMemberAccessor pkInfo = ORMPrimaryKeyFieldAttribute.GetPrimaryKeyPropertyInfo(GetType());
            return ORMPrimaryKeyFieldAttribute.GetPrimaryKeyAttribute(GetType()).GetValue(pkInfo, this, createIfNull);
        }

        public virtual int GetImportOrder()
        {
            return 0;
        }

        #region Edit copies

        public bool IsEditCopy()
        {
            return isEditCopy;
        }

        public void ClearEditCopy()
        {
            isEditCopy = false;
        }

        /// <summary>
        /// A separate instance with the same values that can be changed without touching the cached
        /// entity. Relationships get their own instances holding the same related entities, and
        /// hand out edit copies of them.
        /// </summary>
        public IORMEntity GetEditCopy()
        {
            BaseORMEntity copy = (BaseORMEntity)MemberwiseClone();
            copy.isEditCopy = true;

            for (Type type = GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    IORMBaseRelationship relationship = field.GetValue(this) as IORMBaseRelationship;
                    if (relationship != null)
                    {
                        field.SetValue(copy, CopyRelationship(relationship));
                    }
                }
            }
            return copy;
        }

        private static IORMBaseRelationship CopyRelationship(IORMBaseRelationship relationship)
        {
            IORMBaseRelationship clone = relationship.StructureClone();
            clone.OwnerIsEditCopy = true;
            if (relationship.IsORMManaged())
            {
                clone.SetORMManaged();
            }

            IORMContainerRelationship container = relationship as IORMContainerRelationship;
            if (container != null)
            {
                MethodInfo add = clone.GetType().GetMethod("Add");
                foreach (IORMEntity item in container.GetItems() ?? new IORMEntity[0])
                {
                    add.Invoke(clone, new object[] { item });
                }
            }
            else
            {
                PropertyInfo value = relationship.GetType().GetProperty("Value");
                if (value != null)
                {
                    value.SetValue(clone, value.GetValue(relationship));
                }
            }
            return clone;
        }

        #endregion

        #region Store and delete

        public void Store()
        {
            new DynamicORM().Store(this);
        }

        public void Delete()
        {
            new DynamicORM().Delete(this);
        }

        public static T Fetch<T>(string id) where T : IORMEntity
        {
            return (T)new DynamicORM().Fetch(typeof(T), id);
        }

        public static bool Exists<T>(string id) where T : IORMEntity
        {
            return new DynamicORM().Exists(typeof(T), id);
        }

        #endregion

        #region Access by name

        /// <summary>
        /// Generated entities override this with a switch on their own members; the base looks the
        /// member up by reflection and reports false when there is none.
        /// </summary>
        public virtual bool SetValueFast(string name, object value)
        {
            DataMemberAccessor accessor = DataUtilities.GetDataMemberAccessor(GetType(), name);
            if (accessor == null || !accessor.CanWrite)
            {
                return false;
            }
            accessor.SetValue(this, value);
            return true;
        }

        public virtual bool GetValueFast(string name, out object result)
        {
            result = null;
            DataMemberAccessor accessor = DataUtilities.GetDataMemberAccessor(GetType(), name);
            if (accessor == null || !accessor.CanRead)
            {
                return false;
            }
            result = accessor.GetValue(this);
            return true;
        }

        #endregion
    }
}
