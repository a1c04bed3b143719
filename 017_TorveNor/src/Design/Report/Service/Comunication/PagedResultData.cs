using System.Runtime.Serialization;

namespace TorveNor.Design.Report.Service.Comunication
{
    /// <summary>
    /// One page of a report's rows, with the paging figures of the whole result.
    /// </summary>
    [DataContract]
    public class PagedResultData
    {
        [DataMember]
        public ReportRow[] Rows { get; set; }

        /// <summary>
        /// The page actually returned; a request past the last page gets the last page.
        /// </summary>
        [DataMember]
        public int PageIndex { get; set; }

        [DataMember]
        public int RowsPerPage { get; set; }

        [DataMember]
        public int TotalRows { get; set; }

        [DataMember]
        public int PageCount { get; set; }
    }
}
