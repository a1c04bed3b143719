using System.Runtime.Serialization;

namespace TorveNor.Design.Hints
{
    /// <summary>
    /// The base class for any hint data
    /// </summary>
    [DataContract]
    [KnownType(typeof(TorveNor.Design.Hints.Flow.AbstractFlowStepHintData))]
    [KnownType(typeof(TorveNor.Design.Hints.Report.AbstractReportDesignerHintData))]
    [KnownType(typeof(TorveNor.Design.Hints.ReportView.AbstractReportViewHintData))]
    [KnownType(typeof(TorveNor.Design.Hints.Shared.DebugHintData))]
    [KnownType(typeof(TorveNor.Design.Hints.Shared.ExplorerHintData))]
    [KnownType(typeof(TorveNor.Design.Hints.Shared.HistoryHintData))]
    [KnownType(typeof(TorveNor.Design.Hints.Shared.MessagesHintData))]
    [KnownType(typeof(TorveNor.Design.Hints.Shared.PreviewHintData))]
    [KnownType(typeof(TorveNor.Design.Hints.Shared.PropertyAreaHintData))]
    [KnownType(typeof(TorveNor.Design.Hints.Shared.ServiceCallHintData))]
    [KnownType(typeof(TorveNor.Design.Hints.Shared.ToolboxHintData))]
    public abstract class AbstractHintData
    {
        /// <summary>
        /// The ID of this hint
        /// </summary>
        [DataMember]
        public string HintID { get; set; }

        /// <summary>
        /// The actual hint message
        /// </summary>
        [DataMember]
        public string Hint { get; set; }

        /// <summary>
        /// A property that returns the order in which to prioritize the hints. -1 for no priority. Lower number
        /// is higher priority
        /// </summary>
        [DataMember]
        public int HintOrder { get; set; }

        /// <summary>
        /// Starts every hint at -1, meaning no priority, so a subclass that never sets HintOrder is
        /// treated as unordered by GetHintsToShow.
        /// </summary>
        public AbstractHintData()
        {
            HintOrder = -1;
        }
    }
}
