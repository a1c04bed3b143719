/*
 * Holds fixed string keys, each starting with an underscore, plus a data-contract result type that
 * carries an array of DataPair values. Nearly all keys are compile-time constants, so callers that
 * use them get the text built into their own code. Changing a value therefore needs those callers
 * rebuilt.
 */
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.ContextData;
using Serilog;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Agent
{
    public static class AgentInstructionsConstants
    {
        public const string CONNECTION_STRING_KEY = "_connection_string";
        public const string DATABASE_TYPE_KEY = "_database_type";
        public const string TABLE_NAME_KEY = "_table_name";
        public const string SCHEMA_NAME_KEY = "_schema_name";
        public const string QUERY_KEY = "_query";
        public const string PARAMETERS_KEY = "_parameters";
        public const string LIMIT_KEY = "_limit";
        public const string LITERAL_STATETEMENT_KEY = "_statement";
        public const string DATABASE_TIMEOUT = "_dbtimeout";
        public const string STATEMENT_PARAMETERS_KEY = "_params";
        public const string FULL_TABLES_INFO_KEY = "_fullTableInfo";
        public const string FULL_VIEWS_INFO_KEY = "_fullViewInfo";
        public const string FULL_PROCEDURES_INFO_KEY = "_fullProcedureInfo";
        public const string TABLES_INFO_KEY = "_tableInfo";
        public const string VIEWS_INFO_KEY = "_viewInfo";
        public const string PROCEDURES_INFO_KEY = "_procedureInfo";
        public const string COLUMNS_INFO_KEY = "_columnsInfo";
        public const string KEY_FIELD_NAMES_KEY = "_keyFieldNames";
        public const string QUERY_PREVIEW_KEY = "_queryPreview";
        public const string QUERY_COUNT_KEY = "_queryCount";
        public const string FLOW_METADATA_KEY = "_flowId";
        public const string KEY_IDENTITY_COLUMN = "_identityColumn";
        public const string SERVICE_URL_KEY = "_service_url";
        public const string SERVICE_SHOULD_GENRATE_XMLSCHEMA_AND_IMPORTSERVICE_KEY = "_service_should_genrate_xmlschema_and_importservice";
        public const string SERVICE_WSDL_KEY = "_service_wsdl";
        public const string SERVICE_WSDL_WITH_XML_SCHEMAS_AND_IMPORTED_SERVICE_DESCRIPTIONS_KEY = "_service_wsdl_with_xml_schemas_and_imported_service_descriptions_key";
        public const string SERVICE_CREDENTIALS_KEY = "_service_creds";
        public const string SERVICE_METADATA_BINDING_KEY = "_service_metadata_binding";
        public const string SERVICE_METHOD_INPUTS_COUNT_KEY = "_service_method_inputs_count";
        /// <summary>
        /// This value is a composite format template rather than a finished key: string.Format with
        /// index 2 turns "{0}" into 2, giving "_service_method_input_2".
        /// </summary>
        public const string SERVICE_METHOD_INPUT_KEY = "_service_method_input_{0}";
        public const string SERVICE_ASSEMBLY_FILE_KEY = "_service_assembly_file";
        public const string SERVICE_DLL_NAME_KEY = "_service_dll_name";
        public const string SERVICE_CLASS_NAME_KEY = "_service_class_name";
        public const string SERVICE_METHOD_NAME_KEY = "_service_method_name";
        public const string SERVICE_MESSAGE_NAME_KEY = "_service_message_name";
        public const string SERVICE_SHARE_SESSION_KEY = "_service_share_session";
        public const string SERVICE_METHOD_RESULT_KEY = "_service_method_result";
        public const string SERVICE_METHOD_RETURN_TYPE_KEY = "_service_method_return_type";
        public const string SERVICE_USE_WINDOWS_AUTH = "_service_usewinauth";
        /// <summary>
        /// Unlike the other members, this is a static field rather than a const. Callers read its
        /// current value at run time instead of having it compiled in, and any code can reassign
        /// it.
        /// </summary>
        public static string ELEMENT_ID = "_element_id";
    }

    /// <summary>
    /// With DataContractSerializer only members marked DataMember are written, so Data is
    /// serialized and its private backing field is not.
    /// </summary>
    [DataContract]
    public class AgentInstructionsResult
    {
        /// <summary>
        /// Defaults to null, so Data returns null until it is set. The setter stores the array
        /// reference it is given, so later changes to that array show through.
        /// </summary>
        DataPair[] data;
        [DataMember]
        public DataPair[] Data 
        { 
            get 
            { 
                return data; 
            } 
            set 
            { 
                data = value; 
            } 
        }
    }
}
