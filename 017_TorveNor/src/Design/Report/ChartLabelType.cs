using System.ComponentModel;

namespace TorveNor.Design.Report
{
    /// <summary>
    /// Name, Value, None and Percent have no Description attribute, so they show under their member names.
    /// </summary>
    public enum ChartLabelType
    {
        [Description("Name and Value")]
        NameAndValue, 
        Name, 
        Value, 
        None,
        Percent
    }
}
