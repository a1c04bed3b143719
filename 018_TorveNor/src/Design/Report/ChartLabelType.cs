/*
 * Chart label choices; only NameAndValue has a Description, reading Name and Value.
 */
using System.ComponentModel;

namespace TorveNor.Design.Report
{
    public enum ChartLabelType
    {
        [Description("Name and Value")]
        NameAndValue, 
        Name, 
        Value, 
        None
    }
}
