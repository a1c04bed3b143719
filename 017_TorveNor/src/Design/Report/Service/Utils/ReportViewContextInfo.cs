/*
 * Captures a statistics snapshot of one report view context for the execution statistics report.
 * ReportViewContextInfoQueue creates one per stored context and later updates its row counts or
 * marks it released. The DataContract attributes let the snapshots be serialized.
 */
using System;
using System.Runtime.Serialization;
using TorveNor;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Utilities;

namespace TorveNor.Design.Report.Service.Utils
{
    /// <summary>
    /// A wrapper-class around <see cref="ReportViewContext"/> with statistic-specific information.
    /// This class cannot be instantiated outside this class, use the only public ctor.
    /// </summary>
    [DataContract]
    public class ReportViewContextInfo
    {
        [DataMember]
        public string ContextId { get; set; }
        [DataMember]
        public string ReportId { get; set; }
        [DataMember]
        public string ReportName { get; set; }
        [DataMember]
        public string FolderId { get; set; }
        [DataMember]
        public string Email { get; set; }
        [DataMember]
        public bool IsAlive { get; set; }
        [DataMember]
        public long RowsInMemory { get; set; }
        [DataMember]
        public long RowsInStorage { get; set; }
        [DataMember]
        public long MinRows { get; set; }
        [DataMember]
        public long MaxRows { get; set; }
        [DataMember]
        public string ReportRowSizeInfo { get; set; }
        [DataMember]
        public DateTime? Created { get; set; }
        [DataMember]
        public DateTime? Released { get; set; }

        /// <summary>
        /// Parameterless and private, so outside code must pass a context; the public constructor
        /// chains to it.
        /// </summary>
        private ReportViewContextInfo()
        {
        }

        /// <summary>
        /// Constructs a new <see cref="ReportViewContextInfo"/> from an existing <see cref="ReportViewContext"/>.
        /// It copies the values of the context that are both public and statistic-related.
        /// </summary>
        /// <param name="context">The context from which to extract information</param>
        public ReportViewContextInfo(ReportViewContext context)
            : this()
        {
            this.ContextId = context.ContextId;
            this.ReportId = context.ReportId;
            this.ReportName = context.ReportName;
            this.FolderId = context.FolderId;
            this.Email = context.CreatedByUser;

            // A new snapshot stays alive until the queue handles a Release for its context, which
            // sets IsAlive to false and fills Released.
            this.IsAlive = true;
            this.RowsInMemory = context.InMemoryRowCount;
            this.RowsInStorage = context.DataViewRowCount;
            // Min and max both start at the current in-memory count, and the queue's later updates
            // widen the range from here. For 40 rows now and 70 on a later update, the range
            // becomes 40 to 70.
            this.MinRows = context.InMemoryRowCount;
            this.MaxRows = context.InMemoryRowCount;
            this.Created = DateUtilities.Now();
        }
    }
}
