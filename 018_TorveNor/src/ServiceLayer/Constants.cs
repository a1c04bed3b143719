/*
 * Holds the service layer's shared constants: license messages, folder and account ids, cache
 * config names, action categories, type picker tables, display names, subelement type names, URI
 * replacement tokens and numeric error codes. The error codes are grouped by area into separate
 * numeric ranges. Values marked const are copied into callers when compiled, so changing one means
 * rebuilding those callers. The static tables are built once, when the type is initialized, in the
 * order they are written.
 */
using System.Collections.Generic;
using System.Linq;

using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services;

namespace TorveNor.ServiceLayer
{
	public class Constants
	{
		/// <summary>
		/// The value is a count of seconds, not milliseconds.
		/// </summary>
		public const int CLOSE_CLIENT_TIMEOUT_IN_SECONDS = 5;

		/// <summary>
		/// These are internal static readonly fields rather than const, so they are read at run
		/// time and are visible only within this assembly.
		/// </summary>
		internal static readonly string STORED_LICENSE_CORRUPT_ERROR = "A stored license is corrupt and cannot be converted or read.";
		internal static readonly string STORED_LICENSE_FINDING_BEST = "Finding best available license.";
		internal static readonly string STORED_LICENSE_EXCEEDED_PERSONAL = "Remote connections are not allowed with a Personal server license.  Please contact support.";
		internal static readonly string STORED_LICENSE_CONVERSION_ERROR = "Could not convert license data.";
		internal static readonly string STORED_LICENSE_MACHINE_WARN = "Problem accessing local machine name.";
		/// <summary>
		/// This is a format string with a single {0} placeholder, so string.Format must be given
		/// exactly one argument.
		/// </summary>
		internal static readonly string STORED_LICENSE_MACHINE_NAME = "Machine Name: {0}";
		internal static readonly string STORED_LICENSE_EXCEEDED_PERSONAL_LOG = "**********Personal Server is receiving remote requests.License does NOT allow this. ***************";

		/// <summary>
		/// TypePickerEditorAttribute passes the same text as a literal, so both must change
		/// together. Like CSS_FOLDER_ID, it contains spaces.
		/// </summary>
		public const string DATA_STRUCTURES_FOLDER_ID = "DATA STRUCTURES FOLDER";
		public const string FAVORITE_FOLDER_DEFAULT_PAGE_ID = "e027d523-a500-400f-aa2a-92a333411ef6";
		public const string FAVORITE_FOLDER_LABEL = "Favorites";
		/// <summary>
		/// The ID constants differ from the LABEL constants, which hold the display text.
		/// </summary>
		public const string FAVORITE_FOLDER_ID = "FavoritesFolder";
		public const string RECENT_FOLDER_ID = "RecentFolder";
		public const string RECENT_FOLDER_LABEL = "Recent";
		public const string SETTINGS_FOLDER_ID = "SETTINGS_SYSTEM_FOLDER";
		/// <summary>
		/// Unlike the other folder ids, this one is a slash-separated path.
		/// </summary>
		public const string REPORT_OUTPUT_TEMPLATE_FOLDER_ID  = "SYSTEM/DESIGNERS/REPORT_OUTPUT_TEMPLATE";
		/// <summary>
		/// Ids of the system folders set up by SystemFolders; each id is its constant's name.
		/// </summary>
		public const string PERFORMANCE_FOLDER_ID = "PERFORMANCE_FOLDER_ID";
		public const string AUDITING_FOLDER_ID = "AUDITING_FOLDER_ID";
		public const string ENCRYPTION_FOLDER_ID = "ENCRYPTION_FOLDER_ID";
		public const string SYSTEM_VALIDATION_FOLDER_ID = "SYSTEM_VALIDATION_FOLDER_ID";
		public const string TOOLBOX_FOLDER_ID = "TOOLBOX_FOLDER_ID";
		public const string DESIGNER_ACTIONS_FOLDER_ID = "DESIGNER_ACTIONS_FOLDER_ID";
		public const string FLOW_MANAGEMENT_CONSTANTS_FOLDER_ID = "FLOW_MANAGEMENT_CONSTANTS_FOLDER_ID";
		public const string SECURITY_QUESTIONS_FOLDER_ID = "SECURITY_QUESTIONS_FOLDER_ID";
		public const string ROOT_NODE_FOLDER_ID = "ROOT_NODE_FOLDER_ID";
		public const string PROFILER_FOLDER_ID = "PROFILER_FOLDER_ID";
		public const string REPLAY_FOLDER_ID = "REPLAY_FOLDER_ID";
		public const string EVENT_VIEWER_ID = "EVENT_VIEWER_ID";
		public const string SERVERS_FOLDER_ID = "SERVERS_FOLDER_ID";
		public const string MESSAGE_HANDLERS_FOLDER_ID = "MESSAGE_HANDLERS_FOLDER_ID";
		public const string TOOLBOX_RULES_FOLDER_ID = "TOOLBOX_RULES_FOLDER_ID";
		public const string TOOLBOX_DATA_RULES_FOLDER_ID = "TOOLBOX_DATA_RULES_FOLDER_ID";
		public const string FLOW_STEP_BROWSER_ID = "FLOW_STEP_BROWSER_ID";
		public const string REPORT_OUTPUT_TOP_FOLDER_ID = "REPORT_OUTPUT_TOP_FOLDER_ID";
		public const string REPORT_OUTPUT_FOLDER_ID = "REPORT_OUTPUT_FOLDER_ID";
		public const string PAGE_PART_DATA_FOLDER_ID = "PAGE_PART_DATA_FOLDER_ID";
		public const string MESSAGE_SERVER_FOLDER_ID = "MESSAGE_SERVER_FOLDER_ID";
		public const string CASES_FOLDER_ID = "CASES_FOLDER_ID";
		public const string CASE_CONFIGURATION_FOLDER = "CASE_CONFIGURATION_FOLDER";
		public const string CUSTOM_ROOT_FOLDER_ID = "CUSTOM_ROOT_FOLDER_ID";
		public const string TASK_QUEUES_FOLDER_ID = "TASK_QUEUES_FOLDER_ID";
		public const string ALL_SERVICES_FOLDER_ID = "ALL_SERVICES_FOLDER_ID";
		public const string WORK_QUEUE_CATEGORY_FOLDER_ID = "WORK_QUEUE_CATEGORY_FOLDER_ID";
		public const string WORK_QUEUE_WORKER_FOLDER_ID = "WORK_QUEUE_WORKER_FOLDER_ID";
		public const string CSS_FOLDER_ID = "CSS FOLDER";
		/// <summary>
		/// The guest account has its own id and its own email value.
		/// </summary>
		public const string GUEST_ACCOUNT_ID = "GUEST ACCOUNT";
		public const string GUEST_ACCOUNT_EMAIL = "GUEST";
		public const string ADMIN_ACCOUNT_DEFAULT_EMAIL = "admin@vendor.example";
		public const string SUPPORT_EMAIL_ADDRESS = "support@examplesoft.example";

		/// <summary>
		/// Top-level folders have no parent, so the root folder id is null.
		/// </summary>
		public const string ROOT_FOLDER_ID = null;

		public const string UI_NOTIFICATION_QUEUE_NAME = "UI_NOTIFICATION_QUEUE_NAME";

		/// <summary>
		/// These are names of cache configurations, and both share the "Default." prefix.
		/// </summary>
		public const string DEFAULT_ORM_TIME_CACHE_CONFIG = "Default.ORMTimeCache";
		public const string DEFAULT_WEAK_CACHE_CONFIG = "Default.WeakCache";

		/// <summary>
		/// The last category holds a slash, unlike the others.
		/// </summary>
		public const string ACTION_CATEGORY_CREATE_FORM = "Create Form";
		public const string ACTION_CATEGORY_CREATE_RULE = "Create Rule";
		public const string ACTION_CATEGORY_CREATE_REPORT = "Create Report";
		public const string ACTION_CATEGORY_DATATYPES_INT = "DataTypes/Integration";

		/// <summary>
		/// Maps each user-defined type's full name to its picker display name, with 11 entries. A
		/// duplicate key would throw while the class initializes, which would make every member of
		/// Constants unusable. The display texts are literals that repeat the DISPLAYNAME constants
		/// below, so edit both.
		/// </summary>
		public static Dictionary<string, string> USER_DEFINED_TYPES_PICKER_INFO = new Dictionary<string, string>()
		{
			{"TorveNor.Design.DataStructure.DefinedDataStructure", "Defined Data Structures [Advanced]"},
			{"TorveNor.Design.DataStructure.SimpleDataStructure", "Database Structures"},
			{"TorveNor.Design.DataStructure.FolderEntityDataStructure", "Entities"},
			{"TorveNor.Design.DataStructure.CaseDataStructure", "Case Entity"},
			{"TorveNor.Design.DataStructure.FolderExtensionDataStructure", "Folder Extensions"},
			{"TorveNor.Design.DataStructure.FlowExecutionExtensionDataStructure", "Flow Data Extensions"},
			{"TorveNor.Design.DataStructure.EntityExtensionDataStructure", "Entity Extensions"},
			{"TorveNor.Design.DataStructure.SimpleFlowStructure", "Flow Data Structures"},
			{"TorveNor.Design.DataStructure.LeasedDataStructure", "Database Structures [Leased]"},
			{"TorveNor.Design.DataStructure.EnumDataType", "Value Lists"},
			{"TorveNor.Design.DataStructure.DefinedExternalEntity", "External Entities"}
		};

		/// <summary>
		/// Each of these three names is also a key of USER_DEFINED_TYPES_PICKER_INFO.
		/// </summary>
		public static string[] NEVER_DATABASE_STRUCTURES = new[] { "TorveNor.Design.DataStructure.SimpleFlowStructure", "TorveNor.Design.DataStructure.EnumDataType", "TorveNor.Design.DataStructure.DefinedExternalEntity" };

		/// <summary>
		/// This relies on USER_DEFINED_TYPES_PICKER_INFO being initialized first; moving it below
		/// this line would leave the dictionary null here. The result is the 11 keys plus
		/// NativeDataType, 12 names in all. It is computed once, so later changes to the dictionary
		/// do not show here.
		/// </summary>
		public static string[] ALL_PICKABLE_TYPE_NAMES = USER_DEFINED_TYPES_PICKER_INFO.Keys.Concat(new[] 
		{
			"TorveNor.Design.DataStructure.NativeDataType"
		}).ToArray();

		/// <summary>
		/// Builds one EntityTypeInfo per name, with only EntityTypeName set, giving 12 items.
		/// Select keeps the order of ALL_PICKABLE_TYPE_NAMES. This field must also stay below that
		/// one.
		/// </summary>
		public static  EntityTypeInfo[] ALL_PICKABLE_TYPES = ALL_PICKABLE_TYPE_NAMES.Select(typeName => 
		{
			return new EntityTypeInfo()
			{
				EntityTypeName = typeName
			};
		}).ToArray();

		/// <summary>
		/// Most of these texts match values in USER_DEFINED_TYPES_PICKER_INFO. The User Defined
		/// Types, Json, Json Schema, XML and XSD names have no entry there.
		/// </summary>
		public const string ALL_USERDEFINED_TYPES_DISPLAYNAME = "User Defined Types";
		public const string JSON_SCHEMA_STRUCTURES_DISPLAYNAME = "Json Schema Structures";
		public const string JSON_STRUCTURES_DISPLAYNAME = "Json Structures";
		public const string XML_STRUCTURES_DISPLAYNAME = "XML Structures";
		public const string XSD_STRUCTURES_DISPLAYNAME = "XSD Structures";
		public const string ENUM_DATATYPES_DISPLAYNAME = "Value Lists";
		public const string DEFINED_DATASTRUCTURES_DISPLAYNAME = "Defined Data Structures [Advanced]";
		public const string LEASED_DATASTRUCTURES_DISPLAYNAME = "Database Structures [Leased]";
		public const string SIMPLE_DATASTRUCTURES_DISPLAYNAME = "Database Structures";
		public const string DEFINED_EXTERNAL_ENTITIES_DISPLAYNAME = "External Entities";
		public const string ENTITY_EXTENSIONS_DISPLAYNAME = "Entity Extensions";
		public const string FLOW_EXECUTION_EXTENSIONS_DISPLAYNAME = "Flow Data Extensions";
		public const string ENTITIES_DISPLAYNAME = "Entities";
		public const string FOLDER_EXTENSIONS_DISPLAYNAME = "Folder Extensions";
		public const string CASE_DISPLAYNAME = "Case Entity";
		public const string SIMPLE_FLOW_DATASTRUCTURES_DISPLAYNAME = "Flow Data Structures";
		
		/// <summary>
		/// These are type names for subelements, compared as plain strings.
		/// </summary>
		public const string REPORT_PAGE_SUBELEMENT_TYPE = "ReportPage";
		public const string PRINT_PAGE_SUBELEMENT_TYPE = "PrintPageTemplate";
		public const string TEXT_SUBELEMENT_TYPE = "Text";
		public const string CELL_SUBELEMENT_TYPE = "Cell";

		/// <summary>
		/// Each separator has its own three-character token built only from '~' and '|'. The tokens
		/// differ from one another and contain no '/', '.' or '&amp;', so text that uses a token
		/// instead of its separator holds none of those characters.
		/// </summary>
		public const string URI_PATH_SEPARATOR = "/";
		public const string URI_PATH_SEPARATOR_REPLACEMENT_TOKEN = "~|~";
		public const string URI_DOT_SEPARATOR = ".";
		public const string URI_DOT_SEPARATOR_REPLACEMENT_TOKEN = "|~|";

		public const string URI_AMPERSAND_SEPARATOR = "&";
		public const string URI_AMPERSAND_SEPARATOR_REPLACEMENT_TOKEN = "||~";

		#region IO.Stream Exceptions

		/// <summary>
		/// The codes are grouped by area: stream codes are 1 and 2; folder codes start at 1001;
		/// account codes at 2001; group codes at 3001; registration codes at 4001; context codes at
		/// 30000; ORM element codes at 50001; and payment codes at 100001.
		/// </summary>
		public const int ERROR_ARGUMENT_NULL_EXCEPTION = 1;
		public const int ERROR_ARGUMENT_EXCEPTION = 2;

		#endregion IO.Stream Exceptions


		#region Context Exceptions

		/// <summary>
		/// This code breaks the 30000 sequence and uses 30100.
		/// </summary>
		public const int ERROR_NULL_CONTEXT = 30000;
		public const int ERROR_USER_NOT_AUTHORIZED = 30001;
		public const int ERROR_INVALID_USER_AND_PASSWORD = 30002;
		public const int ERROR_INVALID_USER_SESSION = 30003;
		public const int ERROR_INITIALIZATION_IN_PROGRESS = 30100;

		#endregion Context Exceptions

		#region ORM Element Exceptions

		/// <summary>
		/// These run from 50001 to 50012 in order.
		/// </summary>
		public const int ERROR_INVALID_ORM_TYPE = 50001;
		public const int ERROR_MISSING_ORM_ENTITY_ATTRIBUTE = 50002;
		public const int ERROR_IORMENTITY_NOT_IMPLEMENTED = 50003;
		public const int ERROR_PRIMARY_KEY_IS_MISSING = 50004;
		public const int ERROR_INVALID_FIELD_TYPE = 50005;
		public const int ERROR_INVALID_RELATED_ENTITY = 50006;
		public const int ERROR_ENTITY_NOT_FOUND = 50007;
		public const int ERROR_ENTITY_ALREADY_EXISTS = 50008;
		public const int ERROR_ENTITY_TYPE_NOT_FOUND = 50009;
		public const int ERROR_MISSING_EXTENSION_FOR_TYPE_ATTRIBUTE = 50010;
		public const int ERROR_IDENTIFIER_IS_TOO_LONG = 50011;
		public const int ERROR_IDENTIFIER_IS_RESERVED_WORD = 50012;

		#endregion ORM Element Exceptions

		#region ORM Folder Exceptions

		/// <summary>
		/// These codes start at 1001.
		/// </summary>
		public const int ERROR_FOLDER_NOT_FOUND = 1001;
		public const int ERROR_PATH_NOT_FOUND = 1002;
		public const int ERROR_FOLDER_WITH_SAME_NAME_EXISTS = 1003;
		public const int ERROR_INVALID_PATH_FORMAT = 1004;
		public const int ERROR_CIRCULAR_REFERENCE = 1004;

		#endregion ORM Folder Exceptions

		#region Account Exceptions

		/// <summary>
		/// These run from 2001 to 2006.
		/// </summary>
		public const int ERROR_ACCOUNT_NOT_FOUND = 2001;
		public const int ERROR_INVALID_PASSWORD = 2002;
		public const int ERROR_ACCOUNT_EMAIL_ALREADY_EXISTS = 2003;
		public const int ERROR_ACCOUNT_MODULE_RIGHTS_ALREADY_ASSIGNED = 2004;
		public const int ERROR_ACCOUNT_MODULE_RIGHTS_NOT_ASSIGNED = 2005;
		public const int ERROR_ACCOUNT_EMAIL_NOT_FOUND = 2006;

		#endregion Account Exceptions

		#region Group Exceptions

		/// <summary>
		/// These run from 3001 to 3005, and both the ALREADY_EXISTS and NAME_ALREADY_EXISTS cases
		/// have their own code.
		/// </summary>
		public const int ERROR_GROUP_NOT_FOUND = 3001;
		public const int ERROR_GROUP_ALREADY_EXISTS = 3002;
		public const int ERROR_GROUP_NAME_ALREADY_EXISTS = 3003;
		public const int ERROR_GROUP_MODULE_RIGHTS_NOT_ASSIGNED = 3004;
		public const int ERROR_GROUP_MODULE_RIGHTS_ALREADY_ASSIGNED = 3005;

		#endregion Group Exceptions

		#region ServerRegistrations

		/// <summary>
		/// There are two registration codes, 4001 and 4002.
		/// </summary>
		public const int ERROR_ELEMENTREGISTRATION_ALREADY_EXISTS = 4001;
		public const int ERROR_ELEMENTREGISTRATION_NOT_FOUND = 4002;
		
		#endregion ServerRegistrations

		#region Payment Exceptions

		/// <summary>
		/// This is the only payment code.
		/// </summary>
		public const int ERROR_INVOICE_NOT_FOUND = 100001;

		#endregion

		//service stuff
		public const string SERVER_CONFIGURATION_HOST_URL = "net.pipe://localhost/decisions/ServiceConfiguration";

		internal static readonly string STORED_LICENSE_DIAG_ERROR = "Could not write diagnostic data";

		/// <summary>
		/// This is a bare file name with no folder, so where the file lands depends on how the
		/// caller resolves the name.
		/// </summary>
		internal static readonly string STORED_LICENSE_DIAG_FILE = "diagnostic.csv";

		/// <summary>
		/// This message and the next one cover a license found for this machine that is rejected
		/// for a specific limit.
		/// </summary>
		internal static readonly string STORED_LICENSE_EXCEEDED_CORES = "A stored license for this machine was found, but does not support the number of installed processors.";

		internal static readonly string STORED_LICENSE_EXCEEDED_MT = "A stored license for this machine was found, but does not support Multi Tenant Mode.";

		//Misc strings
		public const string VALID_EMAIL_EXPRESSION = @"^[A-Za-z0-9._%+'-]+@[A-Za-z0-9.'-]+\.[A-Za-z]{2,}$";
	}
}
