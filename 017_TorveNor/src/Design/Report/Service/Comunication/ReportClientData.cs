/*
 * Carries the designer's view settings as a single data contract object. The Show flags say which
 * views are displayed, the CanAdd flags say which views may be added, four strings hold merge text
 * for the summary, text, blurb and calendar views, and GroupedCols lists grouped columns. Every
 * member carries DataMember, so ReportServiceClient's UpdateClientData and UpdateReportViews send
 * all of them on each call. A flag the caller never set arrives as false, and an unset string
 * arrives as null.
 */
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

        /// <summary>
        /// The whole array is sent as given, so a null array travels as null rather than as an
        /// empty list.
        /// </summary>
        [DataMember]
        public string[] GroupedCols { get; set; }

        [DataMember]
        public string SummaryMergeData { get; set; }

        [DataMember]
        public string TextMergeData { get; set; }

        [DataMember]
        public string BlurbMergeData { get; set; }

        [DataMember]
        public string CalendarMergeData { get; set; }

        [DataMember]
        public bool ShowDataView { get; set; }

        [DataMember]
        public bool CanAddChartView { get; set; }

        [DataMember]
        public bool CanAddMatrixView { get; set; }

        [DataMember]
        public bool CanAddRowSummaryView { get; set; }

        [DataMember]
        public bool CanAddBlurbSummaryView { get; set; }

        [DataMember]
        public bool CanAddTextSummaryView { get; set; }

        [DataMember]
        public bool CanAddCalendarSummaryView { get; set; }

        [DataMember]
        public bool CanAddCellSummaryView { get; set; }

        [DataMember]
        public bool CanAddTileView { get; set; }

        [DataMember]
        public bool ShowHierarchicalView { get; set; }

        [DataMember]
        public bool ShowColumnsView { get; set; }

        [DataMember]
        public bool AutoRefreshPreview { get; set; }
    }
}
