/*
 * Exposes logging categories in two forms: compile-time category name strings and ready-made Log
 * objects created with the same names. The Log objects are static readonly, so each is built once
 * when the class is first used and then shared by every caller. The two sets are written out
 * separately, so each name appears twice and the sets do not match exactly.
 */
namespace TorveNor.ServiceLayer
{
    /// <summary>
    /// A collection of category and log static constants that were used before categories were game-ified.
    /// Provided to avoid having to track down and edit all of the code that may have a constructor call with
    /// a hardcoded string literal or static constant of the old style.
    /// </summary>
    public static class LogConstants
    {
        /// <summary>
        /// Const values are copied into calling code when it is compiled, so a changed value takes
        /// effect only in code rebuilt against it.
        /// </summary>
        public const string CATEGORY_AGENT = "Agent"; 
        public const string CATEGORY_ADLDAP = "LDAP";
        public const string CATEGORY_FLOW_ENGINE = "Flow Engine";
        public const string CATEGORY_FLOW_STEP = "FlowStep";
        public const string CATEGORY_ORM = "ORM";
        public const string CATEGORY_GENERAL = "General"; 
        public const string CATEGORY_INTEGRATIONS = "Integrations"; 
        public const string CATEGORY_HOSTING_MAN = "Hosting Management"; 
        public const string CATEGORY_SERVICE_LAYER = "Service Layer"; 
        public const string CATEGORY_SYSTEM = "System"; 
        public const string CATEGORY_SECURITY = "Security";
        public const string CATEGORY_TELEPHONY = "Telephony";
        public const string CATEGORY_SCHEDULED_JOB = "Scheduled Job";
        public const string CATEGORY_BOOTINIT = "BootInitialization";
        public const string CATEGORY_HTTP_REST_STEPS = "HTTP and REST Steps";

        /// <summary>
        /// Each name repeats the matching CATEGORY_ literal instead of referring to it, so renaming
        /// a category means changing both lines to keep them the same.
        /// </summary>
        public static readonly Log AGENT           = new Log("Agent"); 
        public static readonly Log GENERAL          = new Log("General"); 
        public static readonly Log INTEGRATIONS    = new Log("Integrations"); 
        public static readonly Log LDAP            = new Log("LDAP"); 
        public static readonly Log FLOW_ENGINE    = new Log("Flow Engine"); 
        public static readonly Log FLOW_STEP    = new Log("FlowStep"); 
        public static readonly Log HOST_MANAGEMENT = new Log("Hosting Management");
        public static readonly Log ORM             = new Log("ORM");
        public static readonly Log SCHEDULED_JOBS  = new Log("Scheduled Job");
        public static readonly Log BOOT_INIT  = new Log("BootInitialization");

        public static readonly Log SYSTEM          = new Log("System");
        public static readonly Log SERVICE_LAYER   = new Log("Service Layer");
        public static readonly Log SECURITY        = new Log("Security");
        public static readonly Log HTTP_REST_STEPS        = new Log("HTTP and REST Steps");
        /// <summary>
        /// File Maintenance and Profile have Log objects but no CATEGORY_ string.
        /// </summary>
        public static readonly Log FILE_MAINTENANCE = new Log("File Maintenance");
        public static readonly Log PROFILE         = new Log("Profile");

        public static readonly Log TELEPHONY          = new Log("Telephony");
    }
}
