/*
 * Holds the rows and view outputs of one report run, plus static helpers that build a string key
 * for a row. When RowDeltasComputed is set, Rows reads as empty and ChangedRows carries the
 * changes instead. viewIds maps each row id to its index in the rendered view, written through
 * SetViewRowId and read through GetViewIndexByRowId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Report.Service.Comunication
{
    [DataContract]
    public class ReportViewResult
    {
        protected SyncDictionary<int, int> viewIds;

        public ReportViewResult():base()
        {
            viewIds = new SyncDictionary<int, int>();
            Rows = new ReportRow[0];
            JsonRows = new List<JsonReportRow>();
        }

        private ReportRow[] rows;
        [DataMember]
        public ReportRow[] Rows
        {
            get
            {
                // Once deltas are computed, Rows returns an empty array even if rows were
                // assigned.
                if (RowDeltasComputed)
                {
                    return new ReportRow[0];
                }
                return rows;
            }
            set
            {
                rows = value;
            }
        }

        public HierarchicalViewDataProvider HierarchicalViewDataProvider { get; set; }

        [DataMember]
        public DeltaReportRow[] ChangedRows { get; set; }
        [DataMember]
        public bool RowDeltasComputed { get; set; }

        [DataMember]
        public List<JsonReportRow> JsonRows { get; set; }

        [DataMember]
        public ReportTextOutput[] TextOutput { get; set; }
        [DataMember]
        public DeltaReportTextOutput[] TextChanges { get; set; }
        [DataMember]
        public bool TextDeltasComputed { get; set; }

        [DataMember]
        public ReportTextOutput[] BlurbOutput { get; set; }

        [DataMember]
        public ReportCells ReportCells { get; set; }

        [DataMember]
        public int RowCount { get; set; }

        /// <summary>
        /// For each action, appends EntityID, EntityTypeName and the index with no separator:
        /// actions 7/A and 9/B at index 3 give "7A39B3". Null comes back only for null or empty
        /// actions, since the index is always appended.
        /// </summary>
        public static string ComputeRowKeyByReportActions(EntityReportAction[] actions, int index)
        {
            StringBuilder key = new StringBuilder();
            foreach (EntityReportAction action in actions ?? new EntityReportAction[0])
            {
                key.AppendFormat("{0}{1}{2}", action.EntityID ?? String.Empty, action.EntityTypeName ?? String.Empty, index);
            }

            if (key.Length > 0){
                return key.ToString();
            }

            return null;
        }

        /// <summary>
        /// Appends the text of each key field the row's table contains, in provider order with no
        /// separators. DBNull values and absent fields add nothing, and null comes back when no
        /// text results or the row is null.
        /// </summary>
        public static string ComputeRowKeyByKeyedProvider(IEnumerable<IKeyedReport> keyReportProvider, System.Data.DataRow row)
        {
            StringBuilder key = new StringBuilder();
            if (row != null)
            {
                foreach (IKeyedReport report in keyReportProvider ?? new IKeyedReport[0])
                {
                    string fieldName = report.KeyField;
                    if (row.Table.Columns.Contains(fieldName))
                    {
                        key.Append(row[fieldName] is System.DBNull ? null : row[fieldName].ToString());
                    }
                }
            }

            if (key.Length > 0)
            {
                return key.ToString();
            }

            return null;
        }
       
        public static string ComputeRowKeyByData(System.Data.DataRow row) 
        {
            string key = null;
            if (row != null)
            {
                // Joins every cell's string form in column order; DBNull adds an empty string.
                key = string.Concat(row.ItemArray);
            }
            return key;
        }

        internal void SetViewRowId(int rowId, int index)
        {
            // Writes are serialized on the dictionary's SyncRoot, and a repeated rowId overwrites
            // its earlier index.
            lock (this.viewIds.SyncRoot)
            {
                this.viewIds[rowId] = index;
            }
        }

        public int GetViewIndexByRowId(int rowId)
        {
            return this.viewIds[rowId];
        }
    }
}
