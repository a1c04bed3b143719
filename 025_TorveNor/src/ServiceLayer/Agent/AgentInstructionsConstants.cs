namespace TorveNor.ServiceLayer.Agent
{
    /// <summary>
    /// A collection of common keys and other constants used for Agent instructions and routes.  Since the agent steps all
    /// get encoded into Agent Instruction objects, and those instructions are sent from the server to the agent, these keys are
    /// specified as constants, to insure that these steps can be used in any agent implementaton.  (For example .NET both in full
    /// framework and .NET Core, as well as Java.)
    /// </summary>
    public static class AgentInstructionsConstants
    {
        /// <summary>
        /// These values travel inside instructions to agents that may be written in other runtimes.
        /// Changing any value means every agent implementation must change with it.
        /// </summary>
        public const string CONNECTION_STRING_KEY = "_connection_string";
        public const string DATABASE_TYPE_KEY = "_database_type";
        public const string TABLE_NAME_KEY = "_table_name";

        public const string SCHEMA_NAME_KEY = "_schema_name";
        public const string QUERY_KEY = "_query";
        public const string PARAMETERS_KEY = "_parameters";
        public const string LIMIT_KEY = "_limit";
        /// <summary>
        /// The "_statement" key is separate from "_query". Likewise, "_params" is separate from
        /// "_parameters", so the two pairs must not be mixed up.
        /// </summary>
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
        /// <summary>
        /// The value "_flowId" does not follow the constant's name. Keep the value as it is,
        /// because it is the key on the wire.
        /// </summary>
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
        /// This is a format string that takes an input index. Index 0 produces
        /// "_service_method_input_0". The count stored under SERVICE_METHOD_INPUTS_COUNT_KEY gives
        /// how many indexed keys to read.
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
        /// This is a static field rather than a const, so it is read at run time. Code in other
        /// assemblies picks up its value without a rebuild.
        /// </summary>
        public static string ELEMENT_ID = "_element_id";
    }
}
