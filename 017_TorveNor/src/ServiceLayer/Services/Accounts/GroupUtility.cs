/*
 * Helpers for loading groups by ID through a shared ORM, and for testing a group collection
 * against a group or an account.
 */
using TorveNor.Data.ORMapper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.Accounts
{
    public static class GroupUtility
    {

        static ORM<Group> orm = new ORM<Group>();
        /// <summary>
        /// A null or empty ID throws ArgumentNullException even when throwIfNotFound is false. That
        /// flag only decides whether a missing group throws EntityNotFoundException or comes back
        /// as null.
        /// </summary>
        internal static Group GetById(string groupId, bool throwIfNotFound = true)
        {
            if (String.IsNullOrEmpty(groupId))
            {
                throw new ArgumentNullException(nameof(groupId));
            }

            var group = orm.Fetch(groupId, false);
            if (throwIfNotFound && group == null)
            {
                throw new EntityNotFoundException()
                {
                    EntityID = groupId,
                    EntityTypeName = typeof(Group).FullName
                };
            }
            return group;
        }

        /// <summary>
        /// Groups are compared by GroupId using object.Equals, so two separate instances with the
        /// same ID count as a match. An empty sequence gives false.
        /// </summary>
        public static bool HasGroup(this IEnumerable<Group> groups, Group group)
        {
            return groups.Any(g => object.Equals(g.GroupId, group.GroupId));
        }

        public static bool HasAccount(this IEnumerable<Group> groups, Account account)
        {
            // True when Account.BelongsToGroup accepts at least one of the groups.
            return groups.Any(g => account.BelongsToGroup(g));
        }




        /// <summary>
        /// When throwIfNotFound is false, missing groups are skipped, so the result can be shorter
        /// than ids. Duplicate IDs give duplicate entries, and a null or empty ID in the sequence
        /// still throws.
        /// </summary>
        internal static Group[] GetByIds(IEnumerable<string> ids, bool throwIfNotFound = true)
        {
            if (ids == null)
            {
                throw new ArgumentNullException(nameof(ids));
            }
            List<Group> results = new List<Group>();
            foreach (var id in ids)
            {
                Group g = GetById(id, throwIfNotFound);
                if (g != null)
                {
                    results.Add(g);
                }
            }
            return results.ToArray();
        }

    }
}
