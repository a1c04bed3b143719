/*
 * Direction an aging summary looks, past or future, serialized by name as a WCF data contract.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using TorveNor.Design;

namespace TorveNor.Design.Report.Matrix.Dimensions
{
    [DataContract]
    public enum AgingSummaryDirection
    {
        [EnumMember]
        [Description("In Past")]
        InPast,
        [EnumMember]
        [Description("In Future")]
        InFuture
    }
}
