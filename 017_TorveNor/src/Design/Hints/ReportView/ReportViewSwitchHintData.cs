/*
 * Report-view hint type adding no members beyond its base.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Hints.ReportView
{
    [DataContract]
    public class ReportViewSwitchHintData : AbstractReportViewHintData
    {
    }
}
