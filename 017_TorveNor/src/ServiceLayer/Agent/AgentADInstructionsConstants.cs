namespace TorveNor.ServiceLayer.Agent
{
    using TorveNor.Utilities;
    using System;
    /// <summary>
    /// Provides a key to be set in AgentInstruction Variables -- value should be set as null if not known before hand (i.e. does not appear as property on instruction, is created at execution)
    /// </summary>
    public static class AgentADInstructionsConstants
    {
        /// <summary>
        /// Keys starting with a single underscore and those with two are kept apart as separate
        /// spellings; a lookup must use the exact string, underscores included.
        /// </summary>
        public const String DOMAIN_USER = "_domainuser";
        public const String CONN_STR = "_connection";
        public const String PASSWORD = "_password";
        /// <summary>
        /// The values of the double-underscore keys, such as this one, are expected to be created
        /// during execution, so per the summary they stay null until then.
        /// </summary>
        public const String GROUP = "__groupObject";
        public const String LAST_USN = "__lastUSNVal";
        public const String OPT_ORG_UNIT = "__optOrgUnit";
        public const String FILTER_STRING = "__filterString";
        public const String RANGE_INDEX = "__rangeIndex";
        public const String USER_SEARCH_RESULT = "__userSearchResult";
        public const String SERVER_INFO = "_server_list";
        public const String SERVER_ID = "_server_id";
        public const String BASE_STRING = "_base_string";
        public const String PARENT_STRING = "_parent_string";
        public const String IS_ORG_SEARCH = "_is_org_search";
    }
}
