/*
 * Names the input mapping kinds as fixed string constants. Because they are const, the compiler
 * copies each value into every caller, so changing one requires referencing assemblies to be
 * rebuilt.
 */
using System;
using TorveNor.Design.Flow.Service.Contexts.InputMappingWrappers;
using TorveNor.Design.ConfigurationStorage;
using DataPair = TorveNor.ServiceLayer.Services.ContextData.DataPair;

namespace TorveNor.Design.Flow.Service.Contexts.InputMappingWrappers
{
    public static class InputMappingConstants
    {
        public const string MAPPING_BUILD = "Build Data";
        public const string MAPPING_EXPOSE = "Expose Input";
        public const string MAPPING_NULL = "Null";
        /// <summary>
        /// MAPPING_IGNORE and MAPPING_RUN_CONVERTER_FLOW hold the same text as the like-named
        /// output mapping constants, so a plain string comparison cannot tell an input kind from an
        /// output kind.
        /// </summary>
        public const string MAPPING_IGNORE = "Ignore";
        public const string MAPPING_RUN_CONVERTER_FLOW = "Run Converter Flow";

        public const string MAPPING_SELECT = "Select Value [From Flow]";
        public const string MAPPING_CONSTANT = "Constant";
        public const string MAPPING_ARRAY = "Build Array";
        public const string MAPPING_ARRAY_CONCAT = "Join Arrays";
        public const string MAPPING_DATE = "Constant Date";
        public const string MAPPING_DATETIME = "Constant Date and Time";
        public const string MAPPING_MERGE_HTML = "Text Merge.HTML";
        public const string MAPPING_MERGE_PLAIN = "Text Merge.Plain";
        public const string MAPPING_DATETIME_CURRENT = "Current Date Time";
        public const string MAPPING_DATETIME_COMPUTE = "Compute Date";
        
    }
}
