/*
 * Shared constants for the service layer: license messages, display and type names for the type
 * picker, folder and subelement identifiers, URI replacement tokens and numeric error codes.
 * Several static arrays are built from one another during type initialization, so their
 * declaration order matters. BaseDirectoryConstant separately caches the application's base
 * directory on first read.
 */
using System.Collections.Generic;
using System.Linq;

using TorveNor.Design.DataStructure;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.ServiceLayer
{
    public class Constants
    {
        /// <summary>
        /// The license messages are internal, so only this assembly can use them;
        /// STORED_LICENSE_MACHINE_NAME is a format string that expects the machine name as argument
        /// {0}.
        /// </summary>
        internal static readonly string STORED_LICENSE_CORRUPT_ERROR = "A stored license is corrupt and cannot be converted or read.";
 
        internal static readonly string STORED_LICENSE_FINDING_BEST = "Finding best available license.";
        internal static readonly string STORED_LICENSE_EXCEEDED_PERSONAL = "Remote connections are not allowed with a Personal server license.  Please contact support.";
        internal static readonly string STORED_LICENSE_EXCEEDED_CORES = "A stored license for this machine was found, but does not support the number of installed processors.";
        internal static readonly string STORED_LICENSE_EXCEEDED_MT = "A stored license for this machine was found, but does not support Multi Tenant Mode.";

        internal static readonly string STORED_LICENSE_CONVERSION_ERROR = "Could not convert license data.";
        internal static readonly string STORED_LICENSE_MACHINE_WARN = "Problem accessing local machine name.";
        internal static readonly string STORED_LICENSE_MACHINE_NAME = "Machine Name: {0}";
        internal static readonly string STORED_LICENSE_DIAG_FILE = "diagnostic.csv";
        internal static readonly string STORED_LICENSE_DIAG_ERROR = "Could not write diagnostic data";
        internal static readonly string STORED_LICENSE_EXCEEDED_PERSONAL_LOG = "**********Personal Server is receiving remote requests.License does NOT allow this. ***************";


        public const int CLOSE_CLIENT_TIMEOUT_IN_SECONDS = 5;
        
        public const string DATA_STRUCTURES_FOLDER_ID = "DATA STRUCTURES FOLDER";
        /// <summary>
        /// Maps each user-defined structure type's full name to its picker label.
        /// TypePickerEditorAttribute sorts these pairs by label for its folder list. The labels
        /// repeat the *_DISPLAYNAME constants below as separate literals, so neither follows when
        /// the other changes. The field is public and not readonly, so code can replace or edit it
        /// at run time.
        /// </summary>
        public static Dictionary<string, string> USER_DEFINED_TYPES_PICKER_INFO = new Dictionary<string, string>()
        {
            { typeof(DefinedDataStructure).FullName, "Defined Data Structures [Advanced]" },
            { typeof(SimpleDataStructure).FullName, "Database Structures" },
            { typeof(FolderEntityDataStructure).FullName, "Entities" },
            { typeof(CaseDataStructure).FullName, "Case Entity" },
            { typeof(FolderExtensionDataStructure).FullName, "Folder Extensions" },
            { typeof(FlowExecutionExtensionDataStructure).FullName, "Flow Data Extensions" },
            { typeof(EntityExtensionDataStructure).FullName, "Entity Extensions" },
            { typeof(SimpleFlowStructure).FullName, "Flow Data Structures" },
            { typeof(LeasedDataStructure).FullName, "Database Structures [Leased]" },
            { typeof(EnumDataType).FullName, "Value Lists" },
            { typeof(DefinedExternalEntity).FullName, "External Entities" },
        };

        /// <summary>
        /// Holds the full names of three picker types, all of which are also keys of the map above.
        /// </summary>
        public static string[] NEVER_DATABASE_STRUCTURES = new string[] { typeof(SimpleFlowStructure).FullName, typeof(EnumDataType).FullName, typeof(DefinedExternalEntity).FullName };
        
        /// <summary>
        /// Static initializers run in textual order, so the map must stay above this line and this
        /// line above the next; if moved below, they would read null and type initialization would
        /// fail. The result holds the 11 map keys plus the native data type name, 12 in all. It is
        /// fixed when built, so later edits to the map do not change it.
        /// </summary>
        public static string[] ALL_PICKABLE_TYPE_NAMES = USER_DEFINED_TYPES_PICKER_INFO.Keys.Concat(new string[] { "TorveNor.Design.DataStructure.NativeDataType" }).ToArray();
        /// <summary>
        /// Wraps each name in an EntityTypeInfo with only EntityTypeName set;
        /// TypePickerEditorAttribute passes this array to its base as the pickable types.
        /// </summary>
        public static EntityTypeInfo[] ALL_PICKABLE_TYPES = ALL_PICKABLE_TYPE_NAMES.Select(typeName => new EntityTypeInfo() { EntityTypeName = typeName }).ToArray();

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

        public const string REPORT_OUTPUT_TEMPLATE_FOLDER_ID = "SYSTEM/DESIGNERS/REPORT_OUTPUT_TEMPLATE";
        public const string REPORT_PAGE_SUBELEMENT_TYPE = "ReportPage";
        public const string PRINT_PAGE_SUBELEMENT_TYPE = "PrintPageTemplate";
        
        //Misc strings
        public const string VALID_EMAIL_EXPRESSION = @"^[A-Za-z0-9._%+'-]+@[A-Za-z0-9.'-]+\.[A-Za-z]{2,}$";
        
        //service stuff
        public const string SERVER_CONFIGURATION_HOST_URL = "net.pipe://localhost/decisions/ServiceConfiguration";
        
        //base extension strings
        public const string TEXT_SUBELEMENT_TYPE = "Text";
        public const string CELL_SUBELEMENT_TYPE = "Cell";

        //URI Encoding
        public const string URI_PATH_SEPARATOR = "/";
        /// <summary>
        /// Each URI separator is paired with a replacement token made of '~' and '|' in a different
        /// order, so the three tokens differ from one another and from the separators.
        /// </summary>
        public const string URI_PATH_SEPARATOR_REPLACEMENT_TOKEN = "~|~";
        public const string URI_DOT_SEPARATOR = ".";
        public const string URI_DOT_SEPARATOR_REPLACEMENT_TOKEN = "|~|";
        public const string URI_AMPERSAND_SEPARATOR = "&";
        public const string URI_AMPERSAND_SEPARATOR_REPLACEMENT_TOKEN = "||~";

        //Error codes
        public const int ERROR_ARGUMENT_NULL_EXCEPTION = 1;
        public const int ERROR_ARGUMENT_EXCEPTION = 2;

        //Session Error Codes
        public const int ERROR_NULL_CONTEXT = 30000;
        public const int ERROR_USER_NOT_AUTHORIZED = 30001;
        public const int ERROR_INVALID_USER_AND_PASSWORD = 30002;
        public const int ERROR_INVALID_USER_SESSION = 30003;
        public const int ERROR_INITIALIZATION_IN_PROGRESS = 30100;

        //ORM Error codes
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

        //Folder Error codes
        public const int ERROR_FOLDER_NOT_FOUND = 1001;
        public const int ERROR_PATH_NOT_FOUND = 1002;
        public const int ERROR_FOLDER_WITH_SAME_NAME_EXISTS = 1003;
        public const int ERROR_INVALID_PATH_FORMAT = 1004;
        /// <summary>
        /// Has the same value, 1004, as ERROR_INVALID_PATH_FORMAT, so comparing a code with either
        /// constant matches both.
        /// </summary>
        public const int ERROR_CIRCULAR_REFERENCE = 1004;

        //Account error codes
        public const int ERROR_ACCOUNT_NOT_FOUND = 2001;
        public const int ERROR_INVALID_PASSWORD = 2002;
        public const int ERROR_ACCOUNT_EMAIL_ALREADY_EXISTS = 2003;
        public const int ERROR_ACCOUNT_MODULE_RIGHTS_ALREADY_ASSIGNED = 2004;
        public const int ERROR_ACCOUNT_MODULE_RIGHTS_NOT_ASSIGNED = 2005;
        public const int ERROR_ACCOUNT_EMAIL_NOT_FOUND = 2006;


        //Group error codes
        public const int ERROR_GROUP_NOT_FOUND = 3001;
        public const int ERROR_GROUP_ALREADY_EXISTS = 3002;
        public const int ERROR_GROUP_NAME_ALREADY_EXISTS = 3003;
        public const int ERROR_GROUP_MODULE_RIGHTS_NOT_ASSIGNED = 3004;
        public const int ERROR_GROUP_MODULE_RIGHTS_ALREADY_ASSIGNED = 3005;

        //Module error codes
        public const int ERROR_ELEMENTREGISTRATION_ALREADY_EXISTS = 4001;
        public const int ERROR_ELEMENTREGISTRATION_NOT_FOUND = 4002;

        //Billing error codes
        public const int ERROR_INVOICE_NOT_FOUND = 100001;
    }

    /// <summary>
    /// Stores AppDomain.CurrentDomain.BaseDirectory on the first read of BaseDirectory and returns
    /// the stored string afterwards. No lock is taken, so concurrent first reads would each store
    /// the same directory.
    /// </summary>
    public static class BaseDirectoryConstant
    {
        static string _baseDirectory;

        public static string BaseDirectory
        {
            get
            {
                if (_baseDirectory == null)
                    _baseDirectory = System.AppDomain.CurrentDomain.BaseDirectory;

                return _baseDirectory;
            }
        }
    }
}
