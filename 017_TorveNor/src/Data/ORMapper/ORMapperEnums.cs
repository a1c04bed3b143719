/*
 * Holds enumerations for the mapper. They cover cache and cache-update policies, relationship
 * kinds and update policies, and query building: result order, and/or joining, match types and
 * all/any. Others cover lease release behaviors, text search levels and update types.
 * ORMResultOrder, QueryConditionType, QueryMatchType and QueryType are Serializable, so their
 * values can travel through serialization. No member sets a value, so each integer is the member's
 * position and reordering changes it.
 */
using System;

namespace TorveNor.Data.ORMapper
{
    public enum MergeMatchedType
    {
        Update,
        Delete
    }

    /// <summary>
    /// Both policy enums have their own DoNotCache member; they are distinct values of distinct
    /// types.
    /// </summary>
    public enum ORMCachePolicy
    {
        DoNotCache,
        Cache,
        DefaultTimeCache,
        DefaultShortTimeCache,
        MemoryCache,
        SpecifiedCache,
        WeakCache
    }

    public enum ORMCacheUpdatePolicy
    {
        ClearOnStore,
        ClearAllOnStore,
        UpdateCacheOnStore,
        DoNotCache
    }

    /// <summary>
    /// None is listed last, so it is 2; a default-initialized field of this type reads
    /// KeyContained, not None.
    /// </summary>
    public enum ORMRelationshipType
    {
        KeyContained,
        KeyContainedInRelatedEntity,
        /// <summary>
        /// Not set yet.
        /// </summary>
        None
    }

    public enum ORMRelationshipUpdatePolicy
    {
        OnlyDirty,
        Always,
        Never
    }

    [Serializable]
    public enum ORMResultOrder
    {
        Ascending,
        Descending
    }

    [Serializable]
    public enum QueryConditionType
    {
        Or,
        And
    }

    /// <summary>
    /// Most members have a Get...Condition method of the same name on IFieldConditionOperations;
    /// Exists, DoesNotExist and EqualsToOtherField have none there.
    /// </summary>
    [Serializable]
    public enum QueryMatchType
    {
        Equals,
        EqualsWithoutCase,
        Contains,
        ContainsWithoutCase,
        DoesNotEqual,
        GreaterThanOrEqualTo,
        LessThanOrEqualTo,
        GreaterThan,
        LessThan,
        Exists,
        DoesNotExist,
        IsNotNull,
        IsNull,
        EqualsToOtherField,
        StartsWith,
        EndsWith,
        DoesNotContain,
        DoesNotEndWith,
        DoesNotStartWith
    }

    [Serializable]
    public enum QueryType
    {
        All,
        Any
    }

    /// <summary>
    /// Passed to IORM.ReleaseLease to choose what happens to the released entity.
    /// </summary>
    public enum ReleaseLeaseBehavior
    {
        Delete,
        LogicallyDelete,
        UnLease
    }

    public enum TextSearchLevel
    {
        All,
        Primary,
        Secondary
    }

    public enum UpdateType
    {
        Update,
        AssumeRemove,
        Delete
    }
}
