namespace ZalvoVia.Mvc.Host.Models
{
    using System;
    using TorveNor.Design.Report;
    using TorveNor.Design.Report.Service.Comunication;

    /// <summary>
    /// Grid data for a view; each row is paired with a string, which the Tuple holds in Item1.
    /// </summary>
    public class DataGrid
    {
        /// <summary>
        /// Gets or sets the columns.
        /// </summary>
        /// <value>
        /// The columns.
        /// </value>
        public ReportColumnInfo[] Columns { get; set; }

        /// <summary>
        /// Gets or sets the rows.
        /// </summary>
        /// <value>
        /// The rows.
        /// </value>
        public Tuple<string, ReportRow>[] Rows { get; set; }
    }
}
