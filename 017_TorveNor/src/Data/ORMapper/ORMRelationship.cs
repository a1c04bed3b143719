using System;
using System.Collections.Generic;
using System.Reflection;
using System.Data;
using System.Collections;

namespace TorveNor.Data.ORMapper
{
    /// <summary>
    /// This relationship is the standard relationship for all ORMapper Relationships
    /// </summary>
    /// <typeparam name="T">The type of relationship to be stored</typeparam>
    [Serializable]
    public class ORMRelationship<T> : BaseORMRelationship<T>, IORMRelationship
		where T : IORMEntity
    {
        private static readonly DynamicORM dorm = new DynamicORM();

        private T v;
        private T oldvalue;
        private bool wasFetched = false;

        private IORM orm = dorm;
        
        private string fieldName;
        private string fieldRenamedFrom;
        private ORMRelationshipType relationshipType = ORMRelationshipType.None;

        private bool allowMultipleTypes = false;
        private IAllowedTypesProvider allowedTypesProvider;

        private bool doNotIndex = false;

        private bool fetchDeleted = false;



        /// <summary>
        /// Acts as a dirty check to allow multiple dirties, after a save,
        /// should force a save if the object stored is null
        ///</summary>
        private bool explicitDirty = false;

        private string ownerPK, myPK, myType;




        /// <summary>
        /// Creates a new relationship.
        /// </summary>
        /// <param name="fieldName">The field name that will be used by the ORM</param>
        /// <param name="relationshipType">The Way the related object is related</param>
        /// <param name="allowMultipleTypes">flag to allow multiple types</param>
        public ORMRelationship(string fieldName, ORMRelationshipType relationshipType, bool allowMultipleTypes)
        {
            // Five characters are set aside for the "_type" column. Example: with a limit of 30,
            // field names may be up to 25 characters.
            int _maxIdentifier = DynamicORM.DatabaseDriver.MaxLengthIndetifier - "_type".Length;
            if (fieldName.Length > _maxIdentifier) 
            {
                throw new IdentifierIsTooLong(String.Format("Name of field {0} is too long. Its length must be less then {1}", fieldName, _maxIdentifier));
            }
            this.fieldName = fieldName;
            this.relationshipType = relationshipType;
            this.allowMultipleTypes = allowMultipleTypes;
            if (allowMultipleTypes)
            {
                // Multiple types default to every mapped public subclass of T.
                this.allowedTypesProvider = new AllSubClassesProvider(typeof(T));
            }
        }
        public ORMRelationship(string fieldName, ORMRelationshipType relationshipType, Type[] allowedTypes)
            :this(fieldName, relationshipType, new CustomAllowedTypesProvider(allowedTypes))
        {
            
        }

        public ORMRelationship(string fieldName, ORMRelationshipType relationshipType, IAllowedTypesProvider allowedTypesProvider)
        {
            if (allowedTypesProvider == null)
                throw new ArgumentNullException("allowedTypesProvider");

            int _maxIdentifier = DynamicORM.DatabaseDriver.MaxLengthIndetifier - "_type".Length;
            if (fieldName.Length > _maxIdentifier)
            {
                throw new IdentifierIsTooLong(String.Format("Name of field {0} is too long. Its length must be less then {1}", fieldName, _maxIdentifier));
            }

            this.fieldName = fieldName;
            this.relationshipType = relationshipType;
            // Passing a provider always turns on multiple types.
            this.allowMultipleTypes = true;
            this.allowedTypesProvider = allowedTypesProvider;
        }

        /// <summary>
        /// Retrives the stored object, if it has been referenced then
        /// it is going to be loaded from the data store.
        /// </summary>
        public T Value
        {
            set
            {

                // Fetches first so that oldvalue records the stored object and not an unloaded
                // null.
                if (!wasFetched)
                    Fetch();

                if (!object.Equals(v, value))
                {
                    this.oldvalue = v;
                }

                v = value;
                // Any assignment counts as dirty, even setting the same value or null.
                explicitDirty = true;

                if (v == null)
                {
                    myType = null;
                    myPK = null;
                }
                else
                {
                    myType = v.GetType().FullName;
                    // The key and type are worked out again so the next save writes the new
                    // reference.
                    myPK = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(v, false);
                }
            }
            get
            {
                if (!wasFetched)
                {
                    Fetch();
                    if (v != null)
                    {
                        // Loaded values are swapped for edit copies when the owner is an edit
                        // copy.
                        if ((OwnerIsEditCopy) &&
                            (!v.IsEditCopy()))
                        {
                            v = (T)v.GetEditCopy();
                        }
                    }
                }
                else if (v != null)
                {
                    long gen = DynamicORM.GetCurrentGeneration(v.GetType());
                    if ((OwnerIsEditCopy) &&
                         (!v.IsEditCopy()))
                    {                        
                        v = (T)v.GetEditCopy();
                    }

                    // Freshens when forced, or when the related type's generation changed since
                    // the last check, and records the new generation.
                    if (((!v.IsEditCopy()) && (TorveNor.Design.ConfigurationStorage.DataGraph.ForceReferenceUpdates)) || 
                        (forceFreshCheck|| (gen != freshAsOf)))
                    {
                        v = EnsureFresh(v, forceFreshCheck);
                        freshAsOf = gen;
                    }
                }

                // Forced checks happen only once unless the configuration forces reference
                // updates.
                if (!TorveNor.Design.ConfigurationStorage.DataGraph.ForceReferenceUpdates)
                    forceFreshCheck = false; //We only want it to do one check when it is fetched.

                // Logically deleted entities read as default unless FetchDeleted is set. The field
                // v still keeps them.
                if (!fetchDeleted && v is ServiceLayer.ILogicalDeleteEntity)
                {                    
                    if ((v as ServiceLayer.ILogicalDeleteEntity).Deleted)
                        return default(T);
                }
                return v;
            }
        }

        /// <summary>
        /// checks to see if the object has been altered, or not
        /// </summary>
        /// <returns>true if the value has been altered, false otherwise</returns>
        public override bool IsDirty()
        {
            if (explicitDirty) 
                return true;

            if (!wasFetched) 
                return false;

            if ((EntityObject != null) && (EntityObject.IsDirty()))
            {
                return true;
            }

            // From here on Value may fetch or freshen the object, and may return default for
            // deleted entities.
            bool valueNull = Value == null;
            if( (OldValue == null) != (valueNull))
            {
                return true;
            }else if( Value == null )
            {
                return false;
            }

            string valueKey = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(Value, true);
            string oldValueKey = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(OldValue, true);
            if (valueKey != oldValueKey)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Check to see if the relationship has been fetched
        /// </summary>
        /// <returns></returns>
        public override bool WasFetched()
        {
            return wasFetched;
        }

        /// <summary>
        /// returns the value before it was replaced 
        /// used to delete orphaned entites when the relationship changes within
        /// the model.
        /// </summary>
        public T OldValue
        {
            get
            {
                return oldvalue;
            }
        }

        /// <summary>
        /// the field name used inside of the database, value is suplied when the relationship is constructed.
        /// </summary>
        public string FieldName
        {
            get { return fieldName; }
        }

        /// <summary>
        /// Provides the old value as a entity object.
        /// </summary>
        public IORMEntity FormerEntityObject
        {
            get
            {
                return OldValue;
            }
        }

        /// <summary>
        /// Used to re map fields when the field name changes.
        /// </summary>
        public string FieldRenamedFrom
        {
            get { return fieldRenamedFrom; }
            set { fieldRenamedFrom = value; }
        }

        /// <summary>
        /// The type of relationship the value will take.
        /// </summary>
        public ORMRelationshipType RelationshipType
        {
            get { return relationshipType; }
            set { relationshipType = value; }
        }

        /// <summary>
        /// called after the relationship has been saved to clean the relationsip up
        /// </summary>
        public void AfterSaving()
        {
            this.oldvalue = default(T);
        }

        /// <summary>
        /// Turns on and off logic to fetch deleted records
        /// </summary>
        public bool FetchDeleted
        {
            get { return fetchDeleted; }
            set { fetchDeleted = value; }
        }

        /// <summary>
        /// returns the value as an entity object.
        /// </summary>
        public IORMEntity EntityObject
        {
            get
            {
                return v;
            }
        }

        /// <summary>
        /// Sets / Gets the mode for multiple types
        /// </summary>
        public override bool AllowMultipleTypes
        {
            get { return allowMultipleTypes; }
            set
            {
                if (value != allowMultipleTypes)
                {
                    if ((value) && (allowedTypesProvider == null))
                    {
                        allowedTypesProvider = new AllSubClassesProvider(typeof(T));
                    }
                }
                allowMultipleTypes = value;
            }
        }

        public override IAllowedTypesProvider AllowedTypesProvider
        {
            get { return allowedTypesProvider; }
        }

        /// <summary>
        /// Fetches the relationship.  This is also hooked into the lazy loader
        /// </summary>
        public override void Fetch()
        {
            FetchWithValue(false);
        }

        /// <summary>
        /// this method fetches the relationship 
        /// </summary>
        /// <param name="tempFetch">false if you wish to set the relationship as fetched, true if you simply wish to return the object</param>
        /// <returns></returns>
        public T FetchWithValue(bool tempFetch)
        {
            // Without an owner key there is nothing to look up. The relationship is marked fetched
            // unless tempFetch is set.
            if (orm == null || ownerPK == null)
            {
                if (!tempFetch)
                    wasFetched = true;
                return default(T);
 
            }

            if (wasFetched)
            {
                return v;
            }

            object tempValue = null;

            // The foreign key is on the related table, so related rows are found by matching
            // FieldName to the owner key.
            if (RelationshipType == ORMRelationshipType.KeyContainedInRelatedEntity)
            {
                Array retArr = null;
                if (!allowMultipleTypes)
                {
                    SimpleSelectStatement st = orm.GetSelectStatement(typeof(T), false, false);
                    st.WhereSets.Add(
                        new AndWhereSet(new WhereCondition[] { new FieldWhereCondition(FieldName, QueryMatchType.Equals, ownerPK) { FieldConverter = ORMHelper.GetKeyFieldConverter() } })
                    );
                    retArr = orm.Fetch(typeof(T), st, fetchDeleted, true);
                }
                else
                {
                    Type[] types = allowedTypesProvider.GetAllowedTypes();
                    if (types != null)
                    {
                        ArrayList values = new ArrayList();
                        // Abstract types are skipped, and the search stops at the first concrete
                        // type that has a match.
                        foreach (Type t in types)
                        {
                            if (!t.IsAbstract)
                            {
                                SimpleSelectStatement st = orm.GetSelectStatement(t, false, false);
                                st.WhereSets.Add(new AndWhereSet(new WhereCondition[] { new FieldWhereCondition(FieldName, QueryMatchType.Equals, ownerPK) { FieldConverter = ORMHelper.GetKeyFieldConverter() } }));
                                Array _retArr = orm.Fetch(t, st, fetchDeleted, true);
                                if (_retArr != null && _retArr.Length > 0)
                                {
                                    values.AddRange(_retArr);
                                    break;
                                }
                            }
                        }

                        // If no type matches, the result is an empty array and the value stays
                        // null.
                        retArr = values.ToArray(typeof(T));
                    }
                }
                if (retArr != null && retArr.Length > 0)
                    tempValue = (T)retArr.GetValue(0);
            }
            else if (!string.IsNullOrEmpty(MyPk))
            {
                if (allowMultipleTypes)
                {
                    // With multiple types, the stored type name is needed to pick the table the
                    // key belongs to.
                    if (string.IsNullOrEmpty(myType))
                    {
                        throw new LoggedException("if you allow multiple types, the type field must be specified");
                    }
                    Type tempType = TorveNor.Utilities.TypeUtilities.FindTypeByFullName(myType, true);
                    if (tempType == null)
                    {
                        throw new LoggedException("Could not find stored type: " + myType);
                    }
                    tempValue = (T)orm.Fetch(tempType, MyPk, fetchDeleted, true);
                }
                else
                {
                    tempValue = (T)orm.Fetch(typeof(T), MyPk, fetchDeleted, true);
                }
            }
            else
            {
                // No key is stored, so the relationship is resolved as empty.
                wasFetched = true;
            }
            if (tempValue == null)
            {
                if (!tempFetch)
                    wasFetched = true;
                return default(T);
            }
            // A temporary fetch returns the object without storing it or marking the relationship
            // fetched.
            if (!tempFetch)
            {
                wasFetched = true;
                v = (T)tempValue;
                if (v != null)
                {
                    if ((OwnerIsEditCopy) &&
                        (!v.IsEditCopy()))
                    {
                        v = (T)v.GetEditCopy();
                    }
                }
            }
            (tempValue as IORMEntity).CalculateInitialCheckSum();

            return (T)tempValue;
        }

        /// <summary>
        /// perfrom prefetching operations
        /// </summary>
        public override void PreFetch(IORM orm, IORMEntity owner, DataRow dataValueOfOwner)
        {
            // For this relationship type the owner's row holds the related key and the type name.
            if (RelationshipType == ORMRelationshipType.KeyContained)
            {
                if (!dataValueOfOwner.IsNull(FieldName))
                    myPK = dataValueOfOwner[FieldName] as string;
                if (!dataValueOfOwner.IsNull(FieldName + "_type"))
                    myType = dataValueOfOwner[FieldName + "_type"] as string;
            }
            // Resets the loaded state so the next read of Value fetches with the new keys.
            this.orm = orm;
            ownerPK = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(owner, true);
            v = default(T);
            oldvalue = default(T);
            wasFetched = false;
        }

        /// <summary>
        /// perform operations on data to be saved
        /// </summary>
        public override void OnSaving(IORM orm, IORMEntity owner, IORMEntity objectSaved)
        {
            // The key and type of the saved object become the stored reference.
            if (RelationshipType == ORMRelationshipType.KeyContained)
            {
                myPK = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(objectSaved, true);
                myType = objectSaved.GetType().FullName;
            }
            this.orm = orm;
            ownerPK = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(owner, true);
            wasFetched = true;
            explicitDirty = false;

            // With multiple types any subtype of T is accepted; otherwise the type must be exactly
            // T.
            if (allowMultipleTypes)
            {
                if (!DataType.IsAssignableFrom(objectSaved.GetType()))
                {
                    throw new LoggedException(String.Format("objectSave type {0} is not derived from type {1}", objectSaved.GetType(), DataType));
                }
            }
            else
            {
                if (DataType !=objectSaved.GetType())
                {
                    throw new LoggedException(String.Format("objectSave type {0} is not equal to type {1}", objectSaved.GetType(), DataType));
                }
            }

            // The replaced object is deleted only when its key differs from the new object's key.
            if (CascadingDelete && oldvalue != null && objectSaved != null)
            {
                if ((!object.ReferenceEquals(oldvalue, objectSaved)) && (ORMPrimaryKeyFieldAttribute.GetKeyOnObject(objectSaved, true) != ORMPrimaryKeyFieldAttribute.GetKeyOnObject(oldvalue, true)))
                {
                    orm.Delete(oldvalue.GetType(), ORMPrimaryKeyFieldAttribute.GetKeyOnObject(oldvalue, true));
                }
            }
        }

        /// <summary>
        /// returns a clone of the object with relevant query information used to lookup the relationship removed.
        /// </summary>
        /// <returns>a cloned instance of the relationship</returns>
        public override IORMBaseRelationship StructureClone()
        {
            // The copy has the same field, relationship type and multiple-types flag, but no keys
            // and no loaded value. A custom allowed types provider is not copied.
            ORMRelationship<T> o = new ORMRelationship<T>(fieldName, relationshipType, allowMultipleTypes);
            return o;
        }


        /// <summary>
        /// Returns the current key of the relationship, note that this will not
        /// fetch the object
        /// </summary>
        public string OwnerPk
        {
            get { return ownerPK; }
            // Setting the owner key clears the fetched flag, so the next read loads again.
            set { ownerPK = value; wasFetched = false; }
        }
        /// <summary>
        /// the foreign key passed in
        /// </summary>
        public string MyPk
        {
            get
            {
                // When no key is stored, it falls back to the key of the loaded value, if there is
                // one.
                if ((string.IsNullOrEmpty(myPK)) && (v != null))
                {
                    if (v != null) myPK = v.GetPrimaryKeyValue(false);
                }
                return myPK; 
            }
            set { myPK = value; }
        }
        /// <summary>
        /// the foreign key type
        /// </summary>
        public string MyType
        {
            get { return myType; }
            set { myType = value; }
        }

    }
}
