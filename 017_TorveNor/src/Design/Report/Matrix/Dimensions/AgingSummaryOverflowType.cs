/*
 * Overflow handling for aging summaries: ignore it or put it in Other. It is a WCF data contract.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using TorveNor.Design;

namespace TorveNor.Design.Report.Matrix.Dimensions
{
    [DataContract]
    public enum AgingSummaryOverflowType
    {
        [EnumMember]
        Ignore,
        [EnumMember]
        [Description("Put in Other")]
        PutInOther
    }
}
