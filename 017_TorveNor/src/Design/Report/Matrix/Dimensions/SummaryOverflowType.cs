/*
 * Overflow handling for summaries: ignore it or put it in Other. It is a WCF data contract.
 */
using System.Runtime.Serialization;
using System.ComponentModel;
using TorveNor.Design;

namespace TorveNor.Design.Report.Matrix.Dimensions
{
    [DataContract]
    public enum SummaryOverflowType
    {
        [EnumMember]
        Ignore,
        [EnumMember]
        [Description("Put in Other")]
        PutInOther
    }
}
