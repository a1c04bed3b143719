/*
 * Declares string constants: names of request parameters and settings, the user and account IDs
 * used for guests, and two application directory names. Callers refer to these names instead of
 * repeating the literals.
 */
namespace ZalvoVia.Security
{
    public static class Constants
    {
        public const string SERVICE_FETCHER_URL_KEY = "serviceFetcherUrl";
        public const string SESSION_ID_PARAM = "SessionID";
        public const string INSTANCE_NAME_PARAM = "InstanceName";
        public const string ENABLE_PROFILER = "EnableClientsProfiler";
        public const string PROFILER_INTERVAL = "ProfilerIntervalInSeconds";
        public const string SECURED_USERKEY_PARAM = "SecuredUserKey";
        public const string SECURED_PASS_TO_SELECT_INSTANCE_PARAM = "SecuredPasswordToSelectInstance";
        public const string GUEST_PARAM = "Guest";
        /// <summary>
        /// These two are values used for the guest identity, not parameter names. GUEST_PARAM above
        /// is the key under which a guest flag is passed.
        /// </summary>
        public const string GUEST_USER_ID = "GUEST";
        public const string GUEST_ACCOUNT_ID = "GUEST ACCOUNT";
        public const string USER_ID_PARAM = "UserId";
        public const string PASSWORD_PARAM = "Password";
        public const string NAMED_SESSION_PARAM = "NamedSession";
        public const string AUTH_ID_PARAM = "AuthID";
        public const string PARENT_CLIENT_EVENT_SESSION_ID = "ParentClientEventSessionId";
        public const string MVC_APP_DIRECTORY = "HUI";
        public const string SL_APP_DIRECTORY = "SLUI";

    }
}
