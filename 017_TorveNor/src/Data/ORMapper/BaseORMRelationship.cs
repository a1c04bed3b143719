using System;
using System.Reflection;
using System.Data;
using System.Linq;

namespace TorveNor.Data.ORMapper
{
    internal class CustomAllowedTypesProvider : IAllowedTypesProvider
    {
        private readonly Type[] allowedTypes;

        /// <summary>
        /// A null list is treated as no allowed types.
        /// </summary>
        public CustomAllowedTypesProvider(Type[] allowedTypes)
        {
            if (allowedTypes == null)
                allowedTypes = new Type[0];
            this.allowedTypes = allowedTypes;
        }

        public Type[] GetAllowedTypes()
        {
            return allowedTypes;
        }
    }

    internal class AllSubClassesProvider : IAllowedTypesProvider
    {
        private readonly Type baseType;

        public AllSubClassesProvider(Type baseType)
        {
            if (baseType == null)
                throw new ArgumentNullException("baseType");

            this.baseType = baseType;
        }

        /// <summary>
        /// The allowed types are the public subtypes of baseType that implement IORMEntity and
        /// carry ORMEntityAttribute. They are worked out again on every call.
        /// </summary>
        public Type[] GetAllowedTypes()
        {
            return TorveNor.Utilities.TypeUtilities.FindAllPublicTypes(baseType, true, false)
                .Where(type => typeof(IORMEntity).IsAssignableFrom(type) && type.GetCustomAttributes(typeof(ORMEntityAttribute), inherit: true).Length > 0)
                .ToArray();
        }
    }

    /// <summary>
    /// Baseclass for all modelrelationships.
    /// </summary>
    public abstract class BaseORMRelationship<T> : IORMBaseRelationship
        where T : IORMEntity
    {

        /// <summary>
        /// Generation number of the related type when the value was last freshened. It is not
        /// serialized, so it starts again at 0.
        /// </summary>
        [NonSerialized()]
        protected long freshAsOf = 0;

        private ORMRelationshipUpdatePolicy updatePolicy = ORMRelationshipUpdatePolicy.OnlyDirty;
        [NonSerialized()]
        protected bool ormManaged = false;
        /// <summary>
        /// One shared mapper instance, used for cache lookups and fetches in EnsureFresh.
        /// </summary>
        private static readonly DynamicORM orm = new DynamicORM();

        private bool lazy = false;

        private bool cascadingDelete = false;
        private bool doNotIndex = false;

        [NonSerialized()]
        protected bool forceFreshCheck = false;

        /// <summary>
        /// Forces the fetch of the object in the relationship
        /// </summary>
        public abstract void Fetch();

        /// <summary>
        /// Prepares the object to be fetch from the data base and resets it for a possible fetch
        /// </summary>
        public abstract void PreFetch(IORM orm, IORMEntity owner, DataRow dataValueOfOwner);

        /// <summary>
        /// "Saves" the relationship into the passed in parameters as new owner values.
        /// </summary>
        public abstract void OnSaving(IORM orm, IORMEntity owner, IORMEntity objectSaved);

        /// <summary>
        /// returns a copy of the relationship with the row informaiton cleaned
        /// </summary>
        public abstract IORMBaseRelationship StructureClone();

        /// <summary>
        /// To allow multiple child types of the data inside of the relationship.  This should only be used with BaseORMRelationships.
        /// </summary>
        public abstract bool AllowMultipleTypes { get; set; }
        public abstract IAllowedTypesProvider AllowedTypesProvider { get; }
	

        /// <summary>
        /// used by the ORM to help determine if the data has been changed
        /// </summary>
        public abstract bool IsDirty();

        /// <summary>
        /// Gets if the relationship has been fetched
        /// </summary>
        /// <returns>true when the relationship has been fetched, false otherwise</returns>
        public abstract bool WasFetched();

        /// <summary>
        /// Initializes a new relationship
        /// </summary>
        protected BaseORMRelationship()
        {
            // When the configuration forces reference updates, every relationship starts out
            // needing a fresh check.
            if (TorveNor.Design.ConfigurationStorage.DataGraph.ForceReferenceUpdates)
            {
                forceFreshCheck = true;
            }
        }

        /// <summary>
        /// checks to see if the relationship is managed by the ORM
        /// </summary>
        /// <returns>true if the ORM is managing the relationship, false otherwise</returns>
        public bool IsORMManaged()
        {
            return ormManaged;
        }

        /// <summary>
        /// Sets the relationship to be managed by the ORM
        /// </summary>
        public void SetORMManaged()
        {
            ormManaged = true;
        }

		/// <summary>
		/// The update rule for the relationship, this controls if and when the relationship is updated.
		/// </summary>
		public ORMRelationshipUpdatePolicy UpdatePolicy
        {
            get { return updatePolicy; }
            set { updatePolicy = value; }
        }

        /// <summary>
        /// Gets/Sets a bool that turns on/off lazy loading of the relationship.
        /// </summary>
        public bool Lazy
        {
            get { return lazy; }
            set { lazy = value; }
        }

        /// <summary>
        /// Gets/Sets a bool that turns on/off deleting the formerly related object when it is replaced
        /// </summary>
        public bool CascadingDelete
        {
            get { return cascadingDelete; }
            set { cascadingDelete = value; }
        }

        public bool DoNotIndex
        {
            get { return doNotIndex; }
            set { doNotIndex = value; }
        }

        public bool OwnerIsEditCopy { get; set; }

        /// <summary>
        /// The type of data this relationship is referencing
        /// </summary>
        public Type DataType
        {
            get
            {
                return typeof(T);
            }
        }



        /// <summary>
        /// This method should be called by anytime the 'Value' 
        /// parameter of a relationship is used. It makes sure the value
        /// isn't stale due to being stored in a cache, and possibly being
        /// preloaded.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public T EnsureFresh(T value, bool forceCheck)
        {
            if(value == null) return value;

            BaseORMEntity baseModelObj = value as BaseORMEntity;
            // Without forceCheck, unmanaged relationships and entities that are not yet saved are
            // returned as they are.
            if (!forceCheck)
            {
                if (!this.IsORMManaged()) return value;
                if (baseModelObj != null)
                {
                    if (baseModelObj.IsNew()) return value;
                }
            }

            Type t = value.GetType();
            // For subtypes, the type is resolved again by full name; if it cannot be found, the
            // runtime type is kept.
            if (value.GetType() != typeof(T))
            {
                t = TorveNor.Utilities.TypeUtilities.FindTypeByFullName(value.GetType().FullName, true) ?? t;
            }

            string pk = value.GetPrimaryKeyValue(false);
            if (string.IsNullOrEmpty(pk)) return value;


            IORMEntity cachedObj = (IORMEntity)orm.GetFromCache(t, pk, false, false);
            // The value already is the cached instance, so it is current.
            if ((cachedObj != null) && (object.ReferenceEquals(value, cachedObj)))
            {
                return value;
            }

            // Unsaved local edits are kept and not overwritten by the stored copy.
            if ((baseModelObj != null) && (baseModelObj.HasCheckSum()) && (baseModelObj.IsDirty())) return value;

            if (cachedObj == null)
            {
                // Goes to the database only when the cache has no entry.
                cachedObj = (IORMEntity)orm.Fetch(t, pk, false, false);
            }

            if ((cachedObj!=null) && !object.ReferenceEquals(value, cachedObj))
            {
                return (T)cachedObj;
            }

            return value;
        }
    }
}
