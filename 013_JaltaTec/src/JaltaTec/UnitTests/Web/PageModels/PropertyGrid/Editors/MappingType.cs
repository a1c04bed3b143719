/*
 * Enumerates the ways a value can be mapped in the property grid: clearing it, constants, flow
 * selection, null or ignore, converters, text merges and dates. Labels with spaces are kept in
 * Description attributes.
 */
using System.ComponentModel;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public enum MappingType
    {
        Clear,
        Constant,
        [Description("Select From Flow")]
        SelectFromFlow,
        Null,
        Ignore,
        [Description("Run Converter")]
        RunConverter,
        [Description("Merge HTML Text")]
        MergeHTMLText,
        [Description("Merge Plain Text")]
        MergePlainText,
        [Description("Compute Date")]
        ComputeDate,
        [Description("Constant Date and Time")]
        ConstantDateAndTime
    }
}
