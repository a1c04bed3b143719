/*
 * Keeps the kinds of relation (RelationInfo) and looks up the account and group relations made
 * from them, through three static ORM instances shared by every RelationService. Initialize
 * creates the Manager kind only when its key is missing, so it can run more than once. Kinds are
 * searched and matched by name in memory after fetching all of them. Relations are fetched with a
 * where condition on a key column, using the same key converter as the stored field.
 * GetRelationsForAccount can add group relations by calling GetRelationsForGroup once for each of
 * the account's groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.Relations
{
    /// <summary>
    /// Kinds of relation (RelationInfo) and the relations made from them for accounts and groups.
    /// </summary>
    [AutoRegisterService("RelationService", typeof(IRelationService))]
    [RegisterUser]
    public class RelationService : BaseEntityService<RelationInfo>, IRelationService, IInitializable
    {
        /// <summary>
        /// The "Manager" relation that RelationsSteps reads and sets.
        /// </summary>
        internal const string MANAGER_RELATION_INFO_ID = "7564936a-e6fd-442d-a8c1-4752f167628a";

        /// <summary>
        /// Static, so every RelationService instance uses the same mappers.
        /// </summary>
        private static ORM<RelationInfo> infoOrm = new ORM<RelationInfo>();
        private static ORM<AccountRelation> accountRelationOrm = new ORM<AccountRelation>();
        private static ORM<GroupRelation> groupRelationOrm = new ORM<GroupRelation>();

        public static IRelationService Instance
        {
            // Resolved through ServicesHolder, which is handed a factory that builds a new
            // RelationService.
            get { return ServicesHolder.GetService<IRelationService>(delegate { return new RelationService(); }); }
        }

        /// <summary>
        /// Makes sure the "Manager" relation exists.
        /// </summary>
        public void Initialize()
        {
            // A null fetch by key means the Manager kind is missing; with the check, repeated
            // calls store it at most once while it exists.
            if (infoOrm.Fetch(MANAGER_RELATION_INFO_ID, false, false) == null)
            {
                infoOrm.Store(new RelationInfo { RelationInfoId = MANAGER_RELATION_INFO_ID, EntityName = "Manager" });
            }
        }

        /// <summary>
        /// Relation kinds whose name contains the text (case ignored), by name.
        /// </summary>
        public RelationSearchReturn SearchRelations(AbstractUserContext userContext, string searchText, int desiredCount)
        {
            // All kinds are loaded and filtered in memory. A null or empty search text matches
            // every kind, and a kind with a null name is treated as empty, so it matches only in
            // that case. Example: "man" matches "Manager".
            RelationInfo[] found = infoOrm.Fetch()
                .Where(r => string.IsNullOrEmpty(searchText) || (r.EntityName ?? string.Empty).IndexOf(searchText, StringComparison.OrdinalIgnoreCase) != -1)
                .OrderBy(r => r.EntityName)
                .ToArray();
            // TotalCount counts matches before trimming, and a desiredCount of zero or less
            // returns them all. Example: 7 matches with desiredCount 5 give 5 relations and
            // TotalCount 7.
            return new RelationSearchReturn
            {
                Relations = desiredCount > 0 ? found.Take(desiredCount).ToArray() : found,
                TotalCount = found.Length
            };
        }

        public RelationInfo GetRelationByName(AbstractUserContext userContext, string relationName)
        {
            // Returns the first kind whose name equals relationName ignoring case, or null when
            // none does.
            return infoOrm.Fetch().FirstOrDefault(r => string.Equals(r.EntityName, relationName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// With includeFromGroups, the relations of the account's groups come after its own.
        /// </summary>
        public Relation[] GetRelationsForAccount(AbstractUserContext userContext, string accountId, bool includeFromGroups)
        {
            // The KeyFieldConverter makes the compared value match the way the accountId field is
            // stored.
            List<Relation> relations = new List<Relation>(accountRelationOrm.Fetch(new WhereCondition[]
            {
                new FieldWhereCondition("account_id", QueryMatchType.Equals, accountId) { FieldConverter = new KeyFieldConverter() }
            }));

            if (includeFromGroups)
            {
                // Group relations need the account record; an unknown accountId just yields the
                // account's own relations.
                Account account = new ORM<Account>().Fetch(accountId, false, false);
                if (account != null)
                {
                    // A null group list is treated as no groups.
                    foreach (Group group in account.GetGroupsForCurrentAccount() ?? new Group[0])
                    {
                        relations.AddRange(GetRelationsForGroup(userContext, group.GroupId));
                    }
                }
            }
            return relations.ToArray();
        }

        public Relation[] GetRelationsForGroup(AbstractUserContext userContext, string groupId)
        {
            // Cast lets GroupRelation rows be returned as the base Relation array.
            return groupRelationOrm.Fetch(new WhereCondition[]
            {
                new FieldWhereCondition("group_id", QueryMatchType.Equals, groupId) { FieldConverter = new KeyFieldConverter() }
            }).Cast<Relation>().ToArray();
        }

        public Relation[] GetRelationsByRelationInfoId(AbstractUserContext userContext, string relationInfoId)
        {
            // One condition serves both tables, since both keep relation_info_id.
            WhereCondition[] byInfo = new WhereCondition[]
            {
                new FieldWhereCondition("relation_info_id", QueryMatchType.Equals, relationInfoId) { FieldConverter = new KeyFieldConverter() }
            };
            // Account relations come first, followed by group relations.
            return accountRelationOrm.Fetch(byInfo).Cast<Relation>().Concat(groupRelationOrm.Fetch(byInfo)).ToArray();
        }
    }
}
