/*
 * Internal static entry points for Active Directory lookups against a
 * PortableActiveDirectoryServerRegistation: users in a group or changed since an update sequence
 * number, one user by account name, members under a parent, and groups by id, filter or name. Each
 * body returns null without reading its arguments, so every caller receives null in place of a
 * search result, member or array.
 */
using TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory.ADSearchDataTypes;
using TorveNor.ServiceLayer.Services.Agents;

namespace TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory
{
    public static class ActiveDirectoryQueryUtilityAgentInstructor
    {
        internal static ADUserSearchResult InternalGetUsersInGroupAgent(PortableActiveDirectoryServerRegistation server, ActiveDirectoryMember group, int rangeIndex)
        {
            return null;
        }

        /// <summary>
        /// Returns null whatever lastUSNValue, rangeIndex or optionalOrgUnit hold, including a null
        /// org unit.
        /// </summary>
        internal static ADUserSearchResult InternalGetUsersSinceLastUSNAgent(PortableActiveDirectoryServerRegistation server, long lastUSNValue, int rangeIndex,
                                                                             string optionalOrgUnit)
        {
            return null;
        }

        internal static ActiveDirectoryMember GetUserDetail(PortableActiveDirectoryServerRegistation server, string UserSAMAcctName)
        {
            return null;
        }

        internal static ActiveDirectoryMember[] InternalGetActiveDirectoryMembersFromParent(PortableActiveDirectoryServerRegistation server, string parent, string filterString,
                                                                                      int maxSizeOfResult)
        {
            return null;
        }

        internal static ADGroupSearchResult GetGroupByObjectIdAgent(PortableActiveDirectoryServerRegistation server, string groupId)
        {
            return null;
        }

        internal static ADGroupSearchResult GetGroups(PortableActiveDirectoryServerRegistation server, string groupFilter)
        {
            return null;
        }

        /// <summary>
        /// Returns null rather than an empty array, even when groupDNs is empty.
        /// </summary>
        internal static ADNameValuePairResult[] GetGroupIdsByGroupNames(PortableActiveDirectoryServerRegistation server, string[] groupDNs)
        {
            return null;
        }
    }

}
