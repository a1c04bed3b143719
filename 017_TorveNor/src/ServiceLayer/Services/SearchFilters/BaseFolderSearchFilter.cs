using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    /// <summary>
    /// Base filter for searching against folder system
    /// </summary>
    public class BaseFolderSearchFilter : DefaultEntitySearchFilter, IEntitySearchOnServerFilter, IEntitySearchFilter
    {
        public virtual bool IsAvailableInResults(AbstractEntity entity)
        {
            // Passing any other entity type is treated as a caller error and throws rather than
            // returning false.
            if (!(entity is Folder.Folder))
                throw new LoggedException("Entity must be Folder");

            return true;
        }

        public virtual void Apply(CompositeSelectStatement statement)
        {
        }

        /// <summary>
        /// The base filter leaves the query as it is, and its Apply does nothing.
        /// </summary>
        public virtual bool ModifiesDatabaseQuery(CompositeSelectStatement statement)
        {
            return false;
        }
    }

    /// <summary>
    /// Base filter for searching against folder behavior type
    /// </summary>
    public class BaseFolderBehaviorFilter : BaseFolderSearchFilter
    {
        /// <summary>
        /// Behavior type we are looking for
        /// </summary>
        public string BehaviorTypeName { get; set; }

        /// <summary>
        /// Creates filter
        /// </summary>
        /// <param name="behaviorTypeName">Behavior type</param>
        public BaseFolderBehaviorFilter(string behaviorTypeName)
        {
            BehaviorTypeName = behaviorTypeName;
        }
     

        /// <summary>
        /// Is object available in results based on behavior type of the folder.
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public override bool IsAvailableInResults(AbstractEntity entity)
        {
            // The override returns false for entities that are not folders, whereas the base
            // method throws.
            Folder.Folder folder = entity as Folder.Folder;
            if (folder == null)
                return false;

            // An empty or null behavior type never matches in memory, even though
            // GetWhereConditions then adds no database restriction.
            if (!string.IsNullOrEmpty(BehaviorTypeName) && BehaviorTypeName == folder.FolderBehaviorType)
                return true;
            return false;
        }

        /// <summary>
        /// Modify search query to find only folders with specific behavior type
        /// </summary>
        /// <param name="statement"></param>
        public override void Apply(CompositeSelectStatement statement)
        {
            // With no behavior type the AND set is empty, so the query is unrestricted while
            // IsAvailableInResults rejects every folder.
            statement.WhereConditions.WhereConditions.Add(new AndWhereSet(GetWhereConditions(statement.PrimaryTable.AliasName)));
        }

        private WhereCondition[] GetWhereConditions(string tableName)
        {
            if (string.IsNullOrEmpty(BehaviorTypeName))
                return Array.Empty<WhereCondition>();

            FieldWhereCondition behaviorQuery = new FieldWhereCondition(String.Format("{0}.folder_behavior_type", tableName), QueryMatchType.Equals, BehaviorTypeName);
            return new WhereCondition[] { behaviorQuery };
        }

        /// <summary>
        /// Behavior Filter will modify steps
        /// </summary>
        /// <returns></returns>
        public override bool ModifiesDatabaseQuery(CompositeSelectStatement statement)
        {
            // Reports a change even when BehaviorTypeName is empty and Apply adds only an empty
            // set.
            return true;
        }
    }

    /// <summary>
    /// Base filter for searching against folder behavior type with where a behavior type query is unioned against a specified list
    /// </summary>
    public class UnionFolderBehaviorsFilter : BaseFolderSearchFilter
    {
        /// <summary>
        /// Behavior type we are looking for
        /// </summary>
        public string[] BehaviorTypeNames { get; set; }

        /// <summary>
        /// Creates filter
        /// </summary>
        /// <param name="behaviorTypeNames">Multiple behavior types</param>
        public UnionFolderBehaviorsFilter(params string[] behaviorTypeNames)
        {
            BehaviorTypeNames = behaviorTypeNames;
        }

        /// <summary>
        /// Is object available in results based on behavior type of the folder.
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public override bool IsAvailableInResults(AbstractEntity entity)
        {
            Folder.Folder folder = entity as Folder.Folder;
            if (folder == null)
                return false;

            // Matching is exact and case-sensitive against any listed name; a null or empty list
            // matches nothing in memory.
            if (BehaviorTypeNames != null && BehaviorTypeNames.Length > 0 && BehaviorTypeNames.Contains(folder.FolderBehaviorType))
                return true;
            return false;
        }

        /// <summary>
        /// Behavior Filter will modify steps
        /// </summary>
        /// <returns></returns>
        public override bool ModifiesDatabaseQuery(CompositeSelectStatement statement)
        {
            // Returns true even when the list is empty and the added condition set has no members.
            return true;
        }

        /// <summary>
        /// Modify search query to find only folders with specific behavior type
        /// </summary>
        /// <param name="statement"></param>
        public override void Apply(CompositeSelectStatement statement)
        {
            statement.WhereConditions.WhereConditions.Add(new AndWhereSet(GetWhereConditions(statement.PrimaryTable.AliasName)));
        }

        private WhereCondition[] GetWhereConditions(string tableName)
        {
            if (BehaviorTypeNames == null || BehaviorTypeNames.Length == 0)
                return Array.Empty<WhereCondition>();

            FieldInListCondition behaviorQuery = new FieldInListCondition(String.Format("{0}.folder_behavior_type", tableName));
            // All names go into one IN list, which gives an OR across behavior types inside a
            // single condition.
            behaviorQuery.Values.AddRange(BehaviorTypeNames);

            return new WhereCondition[] { behaviorQuery };
        }

    }

}
