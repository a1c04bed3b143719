using TorveNor.ServiceLayer.Services.ContextData;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace TorveNor.Design.Report.Service.Comunication
{
    /// <summary>
    /// ReportRow that also carries its column values as a flat list, in the same order as Data.
    /// </summary>
    [DataContract]
    public class JsonReportRow : ReportRow
    {
        public JsonReportRow()
            : base()
        {
        }

        /// <summary>
        /// Takes in a oldschool ReportRow and turns it into a JsonReportRow
        /// </summary>
        /// <param name="reportRow"></param>
        public JsonReportRow(ReportRow reportRow) : this()
        {
            // Values keeps only each column's OutputValue; the column names in Data are not
            // copied.
            this.Values = new List<object>();
            foreach (DataPair row in reportRow.Data) //Loop through all the columns
            {
                    this.Values.Add(row.OutputValue); //Add the columns details to the list
            }
            this.PreviewText = reportRow.PreviewText; //Copy over all the properties from the ReportRow
            // Goes through the EntityActions setter, so image ids are looked up again for any
            // action still without one.
            this.EntityActions = reportRow.EntityActions;
            this.RowColors = reportRow.RowColors;
            this.CellColors = reportRow.CellColors;
        }

        [DataMember]
        public List<object> Values { get; set; }
    }
}
