/*
 * Holds enumerations for the designer: debug handling, step shapes, the project's default page,
 * element usage roles, empty-configuration behavior and link routing.
 * DesignerProjectDefaultPageType marks both members EnumMember for data contracts, and its
 * Description attributes give display text readable through System.ComponentModel.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace TorveNor.Design
{
    /// <summary>
    /// OnlyOnce is first, so it is the value 0 and the default.
    /// </summary>
    public enum DebugHandlingDefault
    {
        OnlyOnce,
        Everytime,
        Never
    }

    public enum DefaultStepShape
    {
        Default,
        DarkIcon,
        Box,
        Icon,
        BoxWithLargeIcon,
        NoIconBox
    }

    [DataContract]
    public enum DesignerProjectDefaultPageType
    {
        [EnumMember]
        [Description("Default Folder View")]
        DefaultFolderView,

        [EnumMember]
        [Description("Designer Project View")]
        DesignerProjectView
    }

    [DataContract]
    public enum ElementUsageRole
    {
        /// <summary>
        /// Unknown is 0, so an uninitialized value of this type reads Unknown.
        /// </summary>
        Unknown,
        Entity,
        Folder,
        DataType,
        Image,
        Document,
        Flow,
        EvaluateFlow,
        ActionFlow,
        ConverterFlow,
        DataFlow,
        ActiveFormFlow,
        Form,
        MobileForm,
        TabletForm,
        FormBackground,
        DataRepeater,
        Page,
        StatementRule,
        RuleTable,
        TruthTable,
        MatrixRule,
        FormVisibilityRule,
        FormValidationRule,
        FormOutcomeRule,
        RuleEngineExtension,
        RuleOutcomeType,
        Report,
        EntitiesReport,
        CommentsReport,
        TextMerge,
        Expression,
        Contact,
        CatalogItem,
        RuleActionToRunFlow
    }

    public enum EmptyConfigurationBehavior
    {
        /// <summary>
        /// DoNothing is 0, the default when no behavior is chosen.
        /// </summary>
        DoNothing,
        Remove,
        ConfirmRemove
    }

    public enum FlowDesignerLinkType
    {
        Cornered,
        Direct
    }
}
