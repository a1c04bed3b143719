/*
 * Sort orders for chart data, by value or by label, each ascending or descending. None is the
 * default value (0), and the Description texts give display names.
 */
using System.Xml.Serialization;
using System.ComponentModel;
using System.Drawing.Design;

namespace TorveNor.Design.Charts
{
    public enum ChartSorting
    {
        None,

        [Description("Value Ascending")]
        ValueAscending,

        [Description("Value Descending")]
        ValueDescending,

        [Description("Label Ascending")]
        LabelAscending,

        [Description("Label Descending")] 
        LabelDescending
    }
}
