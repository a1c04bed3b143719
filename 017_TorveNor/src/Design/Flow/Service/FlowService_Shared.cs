/*
 * Declares shared names for the flow design service: enums for rule designer surfaces, rule step
 * kinds, debug options, notification kinds and mapping context kinds, two generator interfaces for
 * mappings, and string constants labelling input and output mapping choices. Nothing here runs.
 * Each value is only declared, and the enums without explicit numbers take their integer values
 * from declaration order.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service
{
    public enum RuleDesignerSurface
    {
        StatementRule,
        TruthTable,
        ExternalTruthTable,
        RuleTable,
        Classic
    }

    namespace Contexts
    {
        /// <summary>
        /// Implementers must satisfy both the generator contract and INotifyPropertyChanged, and
        /// must also expose the owning mapping's type as a string.
        /// </summary>
        internal interface IMappingGenerator : TorveNor.Design.Properties.Internal.IGenerator, System.ComponentModel.INotifyPropertyChanged
        {
            string OwnerMappingType { get; }
        }
    }

    namespace Contexts.InputMappingWrappers
    {

        public static class InputMappingConstants
        {
            public const string MAPPING_BUILD = "Build Data";
            public const string MAPPING_NULL = "Null";
            /// <summary>
            /// This text is identical to OutputMappingConstants.MAPPING_IGNORE, so the string alone
            /// does not tell an input choice from an output choice.
            /// </summary>
            public const string MAPPING_IGNORE = "Ignore";
            public const string MAPPING_UNKNOWN = "Unknown";

            /// <summary>
            /// The output side uses "Run Converter Flow" here, so the two run-converter labels are
            /// not interchangeable.
            /// </summary>
            public const string MAPPING_RUN_CONVERTER_FLOW = "Run Converter";
            public const string CONVERTER_FLOW_CATEGORY_SEPARATOR = "|~|";

            public const string MAPPING_SELECT = "Select From Flow";
            public const string MAPPING_CONSTANT = "Constant";
            public const string MAPPING_ARRAY = "Build Array";
            public const string MAPPING_ARRAY_CONCAT = "Join Arrays";
            public const string MAPPING_DATE = "Constant Date";
            public const string MAPPING_DATETIME = "Constant Date and Time";
            public const string MAPPING_MERGE_HTML = "Merge HTML Text";
            public const string MAPPING_MERGE_PLAIN = "Merge Plain Text";
            public const string MAPPING_DATETIME_CURRENT = "Current Date Time";
            public const string MAPPING_DATETIME_COMPUTE = "Compute Date";
            public const string SUGGESTED_CONVERTERS = "Suggested Converters";

            public const string MAPPING_EXPOSE = "Expose Input";
        }
    }

    namespace Contexts.OutputMappingWrappers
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
            public const string MAPPING_ARRAY_FIRST_ITEM = "Array - First Item";
            public const string MAPPING_ARRAY_LAST_ITEM = "Array - Last Item";

            public const string MAPPING_ARRAY_ITEMS = "Array - Items";
        }
    }

    /// <summary>
    /// Under DataContract serialization, only members marked EnumMember can be serialized, and they
    /// are written by name. Renaming a member changes the serialized form.
    /// </summary>
    [DataContract]
    public enum RuleStepType
    {
        [EnumMember]
        Step,
        [EnumMember]
        AllGroup,
        [EnumMember]
        AnyGroup
    }

    namespace Contexts.Common
    {
        public enum RunConverterType { Input, Output }
        /// <summary>
        /// One type argument serves both the settable RunFlowMappings array and the read-only
        /// ConverterMapping, so both hold the same mapping type.
        /// </summary>
        internal interface ICategoryGeneratorWithConverter<TMapping> : TorveNor.Design.Properties.Internal.ICategoryGenerator, TorveNor.Design.Properties.Internal.IGenerator, System.ComponentModel.INotifyPropertyChanged
        {
            bool IsInRunConverterMode { get; }

            string RunFlowId { get; set; }

            TMapping[] RunFlowMappings { get; set; }

            TMapping ConverterMapping { get; }
        }
    }

    namespace Debugging
    {
        /// <summary>
        /// These members take the values 0 and 1 from their order, so inserting a member before
        /// another shifts its integer value.
        /// </summary>
        public enum FlowDebugOptions
        {
            OutputDataOnChange,
            OutputTiming
        }
    }

    public enum RuleServiceNotificationType
    {
        Add,
        Delete,
        Update,
        RowMoved,
        StepMoved
    }

    public enum MappingContextType
    {
        Flow,
        Rule,
        Matrix,
        Form
    }
}
