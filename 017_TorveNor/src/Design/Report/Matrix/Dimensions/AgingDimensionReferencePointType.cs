/*
 * Reference point for aging: the current date and time, or today taken at its beginning or its
 * end. DataContract and EnumMember put each member name in the WCF contract.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using TorveNor.Design;

namespace TorveNor.Design.Report.Matrix.Dimensions
{
    [DataContract]
    public enum AgingDimensionReferencePointType
    {
        [EnumMember]
        [Description("Current Date Time")]
        CurrentDateTime,
        [EnumMember]
        [Description("Current Date (as of beginning of day)")]
        CurrentDate,
        [EnumMember]
        [Description("Current Date (as of end of day)")]
        CurrentDateAtMidnight

    }
}
