/*
 * Runtime handling of a filter: not editable, editable, or taking values from other reports.
 */
using System.ComponentModel;

namespace TorveNor.Design.Report
{
    public enum RuntimeFilterBehavior
    {
        [Description("Not Runtime Editable")]
        None,
        [Description("Runtime Editable")]
        Editable,
        [Description("Get Values From Other Reports")]
        SharedValue
    }
}
