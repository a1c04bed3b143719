/*
 * Defines the contracts of the object-relational mapper itself. IORM fetches, deletes, caches and
 * leases entities by type and string id, and IORMEntity is the life-cycle and change-tracking
 * surface of a mapped object. The relationship interfaces describe single, one-to-many and
 * many-to-many links. The statement interfaces render SQL, optionally for a given driver, and run
 * on an IDbConnection that the caller supplies, optionally with a transaction. Ids are strings
 * throughout, including GetPrimaryKeyValue.
 */
using System;
using System.Data;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;

namespace TorveNor.Data.ORMapper
{
    public interface IORM : IDatabaseServer
    {
        /// <summary>
        /// includeDeleted and runChecksum default to false on Exists, GetSelectStatement, each
        /// Fetch overload and GetFromCache, so every read path takes the same options.
        /// </summary>
        bool Exists(string id, bool includeDeleted = false, bool runChecksum = false);

        SimpleSelectStatement GetSelectStatement(Type type, bool includeDeleted = false, bool runChecksum = false);

        IORMEntity Fetch(Type childType, string id, bool includeDeleted = false, bool runChecksum = false);

        IORMEntity[] Fetch(Type childType, string[] ids, bool includeDeleted = false, bool runChecksum = false);

        /// <summary>
        /// Takes any ReturnSetSQLStatement, so a custom query decides which rows become entities of
        /// childType.
        /// </summary>
        IORMEntity[] Fetch(Type childType, ReturnSetSQLStatement ss, bool includeDeleted = false, bool runChecksum = false);

        void Delete(Type T, string id);

        /// <summary>
        /// Cache entries are addressed by Type plus id: UpdateCache stores an entity,
        /// RemoveItemFromCache drops one, and ClearCache drops a whole type.
        /// </summary>
        IORMEntity GetFromCache(Type t, string id, bool includeDeleted = false, bool runChecksum = false);

        void UpdateCache(Type t, string id, IORMEntity entity);

        void ClearCache(Type t);

        void RemoveItemFromCache(Type t, string id);

        /// <summary>
        /// A lease ties a uniqueLeaseId and a processName to an expiry; RenewLease and ReleaseLease
        /// take the same pair, so callers must keep both. The bool result tells whether the lease
        /// was taken.
        /// </summary>
        bool LeaseEntity(Type t, string id, string uniqueLeaseId, string processName, DateTime leaseTill);

        ILeasedEntity GetLeasedEntity(Type t, string uniqueLeaseId, string processName, WhereCondition[] whereConditions, DateTime leaseTill);

        /// <summary>
        /// WhereCondition entries filter the candidates and count caps how many are leased in one
        /// call.
        /// </summary>
        ILeasedEntity[] GetLeasedEntities(Type t, string uniqueLeaseId, string processName, WhereCondition[] whereConditions, DateTime leaseTill, int count);

        bool RenewLease(Type t, string uniqueLeaseId, string processName, DateTime leaseTill);

        /// <summary>
        /// Renewal takes either an absolute leaseTill or a TimeSpan to extend by.
        /// </summary>
        bool RenewLease(Type t, string uniqueLeaseId, string processName, TimeSpan extendLeaseTime);

        void ReleaseLease(Type t, string uniqueLeaseId, string processName, ReleaseLeaseBehavior releaseBehavior);
    }

    /// <summary>
    /// Base of the single, one-to-many and many-to-many relationship contracts.
    /// </summary>
    public interface IORMBaseRelationship
    {
        bool IsDirty();

        bool WasFetched();

        Type DataType { get; }

        bool IsORMManaged();

        void SetORMManaged();

        ORMRelationshipUpdatePolicy UpdatePolicy { get; }

        bool Lazy { get; }

        bool CascadingDelete { get; }

        void Fetch();

        /// <summary>
        /// Receives the owner and its raw DataRow, so a relationship can set itself up from the
        /// owner's columns before Fetch runs.
        /// </summary>
        void PreFetch(IORM orm, IORMEntity owner, DataRow dataValueOfOwner);

        void OnSaving(IORM orm, IORMEntity owner, IORMEntity objectSaved);

        IORMBaseRelationship StructureClone();

        bool AllowMultipleTypes { get; set; }

        IAllowedTypesProvider AllowedTypesProvider { get; }

        bool DoNotIndex { get; set; }

        bool OwnerIsEditCopy { get; set; }
    }

    public interface IORMContainerRelationship : IORMBaseRelationship
    {
        IORMEntity[] GetItems();

        bool DeleteOrphans { get; }
    }

    public interface IORMDatabaseObject
    {
        string SqlScriptName { get; }

        Type[] ORMBacisTypes { get; }

        void CheckBasicTypes();
    }

    /// <summary>
    /// Save and delete hooks come in Before/After pairs, plus AfterRead; IORMEntityEventHandler
    /// receives the same four save and delete events with the entity as its argument.
    /// </summary>
    public interface IORMEntity
    {
        bool IsDirty();

        void SetDirty();

        void CalculateInitialCheckSum();

        /// <summary>
        /// The key comes back as a string, matching IORM's ids; createIfNull asks for a key to be
        /// produced when none is set.
        /// </summary>
        string GetPrimaryKeyValue(bool createIfNull = false);

        bool IsNew();

        void AfterRead();

        void BeforeSave();

        void AfterSave();

        void BeforeDelete();

        void AfterDelete();

        int GetImportOrder();

        bool IsEditCopy();

        /// <summary>
        /// IsEditCopy, GetEditCopy and ClearEditCopy manage a second instance; relationships carry
        /// OwnerIsEditCopy for the same distinction.
        /// </summary>
        IORMEntity GetEditCopy();

        void ClearEditCopy();

        DataPair[] GetOrigionalData();

        void SetOrigionalData(DataPair[] value);

        bool ShouldTrackValues { get; }
    }

    public interface IORMEntityEventHandler
    {
        void BeforeSave(IORMEntity e);

        void AfterSave(IORMEntity e);

        void BeforeDelete(IORMEntity e);

        void AfterDelete(IORMEntity e);
    }

    /// <summary>
    /// SetValue and GetValue move a field between an entity and the database using the owner, type,
    /// an array flag, the field name and a DataMemberAccessor; the other members give SQL type
    /// text, parameter setup and condition builders.
    /// </summary>
    public interface IORMFieldConverter
    {
        void SetValue(IORMEntity owner, Type t, bool array, string fieldName, object value, DataMemberAccessor accessor);

        object GetValue(IORMEntity owner, Type t, bool array, string fieldName, DataMemberAccessor accessor);

        void SetupParameterType(IDataParameter parameter);

        string GetSqlDataType();

        bool CanBeUsedInQuery();

        IFieldConditionOperations GetFieldOperations();

        /// <summary>
        /// Returns the value to bind, so a converter can change its form before it reaches the
        /// parameter.
        /// </summary>
        object ConvertParameterValue(object currentValue);
    }

    public interface IORMManyToManyRelationship : IORMContainerRelationship, IORMBaseRelationship
    {
        string JoinTableName { get; }

        string KeyMapsTo { get; }

        string RelatedKeyMapsTo { get; }

        /// <summary>
        /// The RenamedFrom properties are settable, unlike the current join table and key names.
        /// </summary>
        string TableRenamedFrom { get; set; }

        string KeyMapsRenamedFrom { get; set; }

        string RelatedKeyMapsRenamedFrom { get; set; }

        /// <summary>
        /// Takes the owner's key as a string and returns untyped objects rather than entities.
        /// </summary>
        object[] RawDataFetch(string ownerPkValue);
    }

    public interface IORMOneToManyRelationship : IORMContainerRelationship, IORMBaseRelationship
    {
        string FieldName { get; }

        string FieldRenamedFrom { get; set; }
    }

    public interface IORMRelationship : IORMBaseRelationship
    {
        string FieldName { get; }

        ORMRelationshipType RelationshipType { get; }

        IORMEntity EntityObject { get; }

        IORMEntity FormerEntityObject { get; }

        string FieldRenamedFrom { get; set; }

        string OwnerPk { get; set; }

        void AfterSaving();
    }

    public interface IRangingConverter
    {
        bool IsValueRanging(object value);

        object GetMaxValue();

        object GetMinValue();
    }

    public interface ISequentialSqlStatement
    {
        ORMCommandSequence Sequence { get; set; }
    }

    public interface ISortableTypeConverter
    {
        bool CanSort();
    }

    public interface IStatementHasParameters
    {
        DataPair[] GetParametersAsPairs(IORMDatabaseInterface driver);
    }

    public interface ITransactionCompleteAction
    {
        void Run();
    }

    /// <summary>
    /// GetSql has a driver-free overload and one taking IORMDatabaseInterface; CommandTimeout is
    /// nullable, so null means no timeout was given.
    /// </summary>
    public interface SqlStatement
    {
        string GetSql();

        string GetSql(IORMDatabaseInterface driver);

        int? CommandTimeout { get; set; }
    }

    /// <summary>
    /// The four Execute overloads cover every mix of with or without a transaction and with or
    /// without a driver, and each returns a long.
    /// </summary>
    public interface NoReturnSqlStatement : SqlStatement, IValidationSource
    {
        long Execute(IDbConnection conn);

        long Execute(IDbConnection conn, IDbTransaction tr);

        long Execute(IDbConnection conn, IORMDatabaseInterface driver);

        long Execute(IDbConnection conn, IDbTransaction tr, IORMDatabaseInterface driver);

        int ExecutionOrdinal { get; set; }
    }

    public interface ReturnSetSQLStatement : SqlStatement, IValidationSource
    {
        long GetQueryCount(IDbConnection conn);

        /// <summary>
        /// The IDataReader runs on conn, so per ADO.NET the connection must stay open until the
        /// reader is closed.
        /// </summary>
        IDataReader GetQueryResult(IDbConnection conn);

        DataSet FillResult(IDbConnection conn);

        long GetQueryCount(IDbConnection conn, IORMDatabaseInterface driver);

        IDataReader GetQueryResult(IDbConnection conn, IORMDatabaseInterface driver);

        DataSet FillResult(IDbConnection conn, IORMDatabaseInterface driver);

        int MaxResultSetSize { get; set; }
    }
}
