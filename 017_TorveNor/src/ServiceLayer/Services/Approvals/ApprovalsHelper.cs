/*
 * Turns approver definitions into concrete names and accounts. ExpandApprovals turns each
 * ApproverInfo into a (name, type) pair. Users and groups pass through by name. A relation entry
 * is a slash-separated path, walked hop by hop from the current user through RelationService, and
 * the accounts and groups it reaches are reported by entity name. GetApprovalAccounts then
 * resolves those pairs to Account objects through GroupService and AccountService under a system
 * user context. Results are de-duplicated at both stages.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Services.Relations;

namespace TorveNor.ServiceLayer.Services.Approvals
{
    [Obsolete(ApprovalChainObsoleteMessage)]
    public static class ApprovalsHelper
    {
        internal const string ApprovalChainObsoleteMessage = "Approval Chain concept is not supported since 7.5 version and will be removed in future versions";

        /// <summary>
        /// A group pair adds every account of the named group, while a user pair is looked up by
        /// email, so a user pair's name is used as an email address. Accounts already collected are
        /// skipped, which keeps first-seen order. Expansion runs with the ambient context from
        /// UserContextHolder, since no context is passed on.
        /// </summary>
        public static Account[] GetApprovalAccounts(ApproverInfo[] approvers)
        {
            var assignees = ExpandApprovals(approvers);
            var accounts = new List<Account>();
            foreach (var assignee in assignees)
            {
                if (assignee.Item2 == ApproverType.Group)
                {
                    string groupName = assignee.Item1;
                    // A group that is not found, or that yields no account list, adds nothing
                    // instead of failing.
                    var groupsAccounts = GroupService.Instance.GetByGroupName(new SystemUserContext(), groupName)?.GetAccountsForCurrentGroup();
                    if (groupsAccounts != null)
                    {
                        foreach (var acc in groupsAccounts)
                        {
                            if (!accounts.Contains(acc))
                            {
                                accounts.Add(acc);
                            }
                        }
                    }
                }
                else
                {
                    string accName = assignee.Item1;
                    var account = AccountService.Instance.GetByEmail(new SystemUserContext(), accName);
                    if (!accounts.Contains(account))
                    {
                        accounts.Add(account);
                    }
                }
            }

            return accounts.ToArray();
        }

        /// <summary>
        /// Returns an empty array for null or empty input before touching any context. A missing
        /// context defaults to the ambient one, and a blank currentUserId defaults to that
        /// context's account ID, which seeds every relation walk. Types other than User, Group and
        /// Relation are ignored. Example: User 'a', Group 'g', User 'a' yields [(a, User), (g,
        /// Group)].
        /// </summary>
        internal static Tuple<string, ApproverType>[] ExpandApprovals(ApproverInfo[] infos, string currentUserId = null, AbstractUserContext context = null)
        {
            if (infos == null || infos.Length == 0)
            {
                return new Tuple<string, ApproverType>[0];
            }
            if (context == null)
            {
                context = UserContextHolder.GetCurrent();
            }
            if (String.IsNullOrWhiteSpace(currentUserId))
            {
                currentUserId = context.GetAccount().AccountID;
            }
            List<Tuple<string, ApproverType>> names = new List<Tuple<string, ApproverType>>();
            foreach (ApproverInfo info in infos)
            {
                if (info.Type == ApproverType.User || info.Type == ApproverType.Group)
                {
                    names.Add(new Tuple<string, ApproverType>(info.Name, info.Type));
                }
                else
                {
                    if (info.Type == ApproverType.Relation)
                    {
                        // A path such as 'A/B' means: follow relation A from the current user,
                        // then relation B from whatever A reached. Empty segments are dropped
                        // here, and segments that are blank after trimming are skipped below.
                        var relations = info.Name.Split('/', StringSplitOptions.RemoveEmptyEntries);
                        List<ApproverInfo> baseApprovers = new List<ApproverInfo>();
                        baseApprovers.Add(new ApproverInfo { Name = currentUserId, Type = ApproverType.User });
                        // Stays false when the path has no usable segment, so a path like '/' adds
                        // no names at all, not even the current user.
                        bool anyFetched = false;
                        foreach (var relationName in relations)
                        {
	                        var name = relationName.Trim();
	                        if (string.IsNullOrWhiteSpace(name))
	                        {
		                        continue;
							}
                            RelationInfo relationIfo = RelationService.Instance.GetRelationByName(context, name);
                            if (relationIfo == null)
                            {
                                // An unknown relation name aborts the whole expansion rather than
                                // skipping that entry.
                                throw new InvalidOperationException($"Relation '{name}' not found.");
                            }
                            List<ApproverInfo> approversForMultiple = new List<ApproverInfo>();
                            // Each hop replaces the base set with the targets reached from every
                            // current member. A member with no matching relations contributes
                            // nothing, so the set can become empty and stay empty for the
                            // remaining hops.
                            foreach (var approver in baseApprovers)
                            {
                                Relation[] children = null;
                                if (approver.Type == ApproverType.Group)
                                {
                                    children = RelationService.Instance.GetRelationsForGroup(context, approver.Name);
                                }
                                else if (approver.Type == ApproverType.User)
                                {
                                    children = RelationService.Instance.GetRelationsForAccount(context, approver.Name, true);
                                }

                                // Only relations of the requested relation definition are kept,
                                // matched by RelationInfoId.
                                children = (children ?? new Relation[0]).Where(r => r.RelationInfoId == relationIfo.RelationInfoId).ToArray();
                                if (children != null && children.Length > 0)
                                {
                                    foreach (var child in children)
                                    {
                                        if (child.RelationType == RelationType.ToAccount)
                                        {
                                            approversForMultiple.Add(new ApproverInfo { Name = child.ToAccountId, Type = ApproverType.User });
                                        }
                                        else if (child.RelationType == RelationType.ToGroup)
                                        {
                                            approversForMultiple.Add(new ApproverInfo { Name = child.ToGroupId, Type = ApproverType.Group });
                                        }
                                    }
                                }
                            }
                            anyFetched = true;
                            baseApprovers = approversForMultiple;
                        }

                        if (anyFetched)
                        {
                            // The final set holds IDs. Each one is resolved to its entity's name,
                            // and IDs whose group or account is not found are dropped silently.
                            foreach (var approver in baseApprovers)
                            {
                                if (approver.Type == ApproverType.Group)
                                {
                                    Group group = GroupService.Instance.GetByID(context, approver.Name);
                                    if (group != null)
                                    {
                                        names.Add(new Tuple<string, ApproverType>(group.EntityName, ApproverType.Group));
                                    }
                                }
                                else if (approver.Type == ApproverType.User)
                                {
                                    Account acc = AccountService.Instance.GetByID(context, approver.Name);
                                    if (acc != null)
                                    {
                                        names.Add(new Tuple<string, ApproverType>(acc.EntityName, ApproverType.User));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Distinct keeps the first occurrence of each (name, type) pair in input order.
            return names.Distinct(new TupleEqualityHelper()).ToArray();
        }

        /// <summary>
        /// Two pairs are equal when their types match and their names match ordinally, which makes
        /// the comparison case-sensitive. The hash uses only the name, which stays consistent with
        /// Equals because equal pairs share a name.
        /// </summary>
        private sealed class TupleEqualityHelper : IEqualityComparer<Tuple<string, ApproverType>>
        {
            public bool Equals(Tuple<string, ApproverType> x, Tuple<string, ApproverType> y)
            {
                if (x == null && y==null)
                {
                    return true;
                }
                if (x==null || y==null) {
                    return false;
                }
                return x.Item2 == y.Item2 && String.Compare(x.Item1, y.Item1, StringComparison.Ordinal) == 0;
            }

            public int GetHashCode(Tuple<string, ApproverType> obj)
            {
                if (obj == null)
                {
                    return 0;
                }
                return obj.Item1.GetHashCode();
            }
        }
    }
}
