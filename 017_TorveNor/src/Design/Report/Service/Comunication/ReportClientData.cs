using System.Runtime.Serialization;

namespace TorveNor.Design.Report.Service.Comunication
{
    /// <summary>
    /// The views of a report the designer client shows.
    /// </summary>
    [DataContract]
    public class ReportClientData
    {
        [DataMember]
        public bool ShowMatrixView { get; set; }

        [DataMember]
        public bool ShowRowSummaryView { get; set; }

        [DataMember]
        public bool ShowBlurbSummaryView { get; set; }

        [DataMember]
        public bool ShowTextSummaryView { get; set; }

        [DataMember]
        public bool ShowCellSummaryView { get; set; }

        [DataMember]
        public bool ShowCalendarSummaryView { get; set; }

        [DataMember]
        public bool ShowTileView { get; set; }
    }
}
