/*
 * Stands in as a data source that only carries a message. It has no fields, reports that it
 * applies to every report definition, and returns a new empty table whatever the input table,
 * filters, limit or page.
 */
using System.Data;

using TorveNor.Design.Properties;
using TorveNor.Data;
using TorveNor.Data.Caching;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Design.Report
{
    public class InvalidDataSource : AbstractCustomDataSource
    {
        [ReadonlyEditor()]
        public string Message { get; set; }

        /// <summary>
        /// Leaves Name and Message unset; only the message constructor fills them.
        /// </summary>
        public InvalidDataSource() {}
        public InvalidDataSource(string message) 
        {
            this.Name = "Invalid Data Source";
            this.Message = message;
        }

        public override ReportFieldData[] ReportFields
        {
            get
            {
                return new ReportFieldData[0];
            }
        }

        public override bool Applies(ReportDefinition definition)
        {
            return true;
        }

        public override DataTable GetData(DataTable table, IReportFilter[] filters, int? limitCount, int pageIndex)
        {
            return new DataTable();
        }
    }
}
