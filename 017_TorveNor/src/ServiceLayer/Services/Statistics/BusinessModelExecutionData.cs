/*
 * Carries the request for running a business model flow: the flow to run, an optional input flow,
 * folder, page context, date range and extra name-value pairs.
 */
using TorveNor.Design.Flow.CoreSteps.Metro;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Collections.Immutable;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Statistics
{
    public class BusinessModelExecutionData
    {
        [DataMember]
        public string BusinessModelFlowId { get; set; }

        [DataMember]
        public string InputFlowId { get; set; }

        [DataMember]
        public string CurrentFolderId { get; set; }

        [DataMember]
        public string PageContextid { get; set; }

        [DataMember]
        public ReportDateRange DateRange { get; set; }

        [DataMember]
        public DataPair[] AdditionalData { get; set; }
    }

    /// <summary>
    /// Adds the form session and component ids used to fetch extra data from a diagram tile.
    /// </summary>
    public class FormBusinessModelExecutionData : BusinessModelExecutionData
    {
        [DataMember]
        public string FormSessionInfoId { get; set; }
        [DataMember]
        public string ComponentId { get; set; }
    }
}
