/*
 * Names the output mapping kinds as fixed string constants; const values are compiled into each
 * caller, so an edit requires dependants to be rebuilt.
 */
using System;
using TorveNor.Design.Flow.Service.Contexts.OutputMappingWrappers;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Properties;



namespace TorveNor.Design.Flow.Service.Contexts.OutputMappingWrappers
{
    public static class OutputMappingConstants
    {
        public const string MAPPING_CHANGE = "Change Value";
        public const string MAPPING_IGNORE = "Ignore";
        public const string MAPPING_PASS_THROUGH = "Pass Through";
        public const string MAPPING_EXPOSE_PROPERTIES = "Expose Properties";
        public const string MAPPING_RENAME = "Rename";
        public const string MAPPING_REFERENCE = "Reference";
        public const string MAPPING_RUN_CONVERTER_FLOW = "Run Converter Flow";
        /// <summary>
        /// The three array entries share the "Array - " prefix and differ only in the text after
        /// it.
        /// </summary>
        public const string MAPPING_ARRAY_FIRST_ITEM = "Array - First Item";
        public const string MAPPING_ARRAY_LAST_ITEM = "Array - Last Item";
        public const string MAPPING_ARRAY_ITEMS = "Array - Items";
    }
}
