/*
 * String constants naming values used in agent Active Directory instructions: credentials,
 * connection, group, search state and server details. They are compared as exact strings, so the
 * prefix is part of each name.
 */
namespace TorveNor.ServiceLayer.Agent
{
    public static class AgentADInstructionsConstants
    {
        public const string DOMAIN_USER = "_domainuser";
        public const string CONN_STR = "_connection";
        public const string PASSWORD = "_password";
        /// <summary>
        /// This constant and the five after it use a double-underscore prefix, while the rest use a
        /// single underscore.
        /// </summary>
        public const string GROUP = "__groupObject";
        public const string LAST_USN = "__lastUSNVal";
        public const string OPT_ORG_UNIT = "__optOrgUnit";
        public const string FILTER_STRING = "__filterString";
        public const string RANGE_INDEX = "__rangeIndex";
        public const string USER_SEARCH_RESULT = "__userSearchResult";
        public const string SERVER_INFO = "_server_list";
        public const string SERVER_ID = "_server_id";
        public const string BASE_STRING = "_base_string";
        public const string PARENT_STRING = "_parent_string";
        public const string IS_ORG_SEARCH = "_is_org_search";
    }
}
