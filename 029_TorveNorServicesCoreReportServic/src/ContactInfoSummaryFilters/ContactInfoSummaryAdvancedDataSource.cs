/*
 * Builds a pivoted contact report. It reads rows of the contact info summary view, groups them by
 * owner_id, and emits one output row per owner. Each output row holds up to NoOfEachType
 * summary/type column pairs, taken in preferenceorder. ReportFields and GetData build the same
 * numbered column names from NoOfEachType, so the columns added to the table match the cells that
 * get filled. Changing NoOfEachType raises change notices for both itself and ReportFields, so
 * listeners re-read the field list.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.Attributes;

namespace TorveNor.Services.Core.ReportService.ContactInfoSummaryFilters
{
    [Writable]
    [AutoRegisterReportElement("Contact Info Summary Advanced Data Source", "Common")]
    public class ContactInfoSummaryAdvancedDataSource : AbstractCustomDataSource
    {
        /// <summary>
        /// The view name is both the query target and the table name on every declared field.
        /// </summary>
        private const string Contact_Info_View = "vwContactInfoSummary";

        /// <summary>
        /// The default of two slots means a new source declares five columns.
        /// </summary>
        private int noOfEachType = 2;

        [WritableValue]
        [NoRuntimeEditable]
        [PropertyClassification(0, "How many of each type", "Settings")]
        public int NoOfEachType
        {
            get { return noOfEachType; }
            set
            {
                noOfEachType = value;
                OnPropertyChanged("NoOfEachType");
                // ReportFields is derived from NoOfEachType, so listeners are also told that the
                // field list changed.
                OnPropertyChanged("ReportFields");
            }
        }

        public override bool Applies(ReportDefinition definition)
        {
            // The source is offered only as the first element of a definition, while the
            // definition has no data sources or filters yet.
            return !definition.HasDataSourcesOrFilters();
        }

        public override DataTable GetData(DataTable table, IReportFilter[] filters, int? limitCount, int pageIndex)
        {
            if (table == null) table = new DataTable();
            // Columns come from ReportFields, so they reflect NoOfEachType at call time. The
            // passed table must not already hold these names, since DataColumnCollection rejects
            // duplicates.
            table.Columns.AddRange(GetColumnsFromReportFields(this.ReportFields));

            SimpleSelectStatement statement = new SimpleSelectStatement(Contact_Info_View);
            // All returns true for an empty array as well. So with no filters, or only instances
            // of this type, the query is capped at 500 view rows.
            bool onlyThisSource = filters.All(f => f is ContactInfoSummaryAdvancedDataSource);
            if (onlyThisSource) statement.Top = 500;

            DynamicORM orm = new DynamicORM();
            DataSet dataSet = orm.RunQuery(statement);

            Dictionary<string, List<DataRow>> rowsByOwner = new Dictionary<string, List<DataRow>>();
            if (dataSet.Tables.Count > 0)
            {
                foreach (DataRow row in dataSet.Tables[0].Rows)
                {
                    // The as cast gives null for DBNull or non-string values, so those rows are
                    // dropped just like empty ids.
                    string ownerId = row["owner_id"] as string;
                    if (string.IsNullOrEmpty(ownerId)) continue;

                    List<DataRow> ownerRows;
                    if (!rowsByOwner.TryGetValue(ownerId, out ownerRows))
                    {
                        ownerRows = new List<DataRow>();
                        rowsByOwner.Add(ownerId, ownerRows);
                    }
                    ownerRows.Add(row);
                }
            }

            foreach (KeyValuePair<string, List<DataRow>> owner in rowsByOwner)
            {
                DataRow newRow = table.NewRow();
                newRow["owner_id"] = owner.Key;
                // Example with NoOfEachType 2 and rows with preferenceorder 3, 1, 2: slot 1 takes
                // the summary and type of order 1, slot 2 takes order 2, and order 3 is left out.
                DataRow[] orderedRows = owner.Value.OrderBy(r => r["preferenceorder"]).ToArray();

                for (int index = 1; index <= NoOfEachType; index++)
                {
                    string infoColumn = string.Format("contact_info_{0}", index);
                    string typeColumn = string.Format("contact_info_type_{0}", index);
                    // An owner with fewer rows than slots leaves the higher-numbered columns
                    // unset. For example, a single row fills only slot 1.
                    if (orderedRows.Length < index) continue;

                    DataRow source = orderedRows[index - 1];
                    if (source != null)
                    {
                        newRow[infoColumn] = source["summary"];
                        newRow[typeColumn] = source["contact_info_type"];
                    }
                }

                table.Rows.Add(newRow);
            }

            return table;
        }

        public override ReportFieldData[] ReportFields
        {
            get
            {
                List<ReportFieldData> resultLst = new List<ReportFieldData>();

                // There are two fields per slot plus owner_id. NoOfEachType 3 gives seven fields,
                // and zero or less gives only owner_id.
                for (int index = 1; index <= NoOfEachType; index++)
                {
                    string infoColumn = string.Format("contact_info_{0}", index);
                    string infoTitle = string.Format("Contact Info {0}", index);
                    string typeColumn = string.Format("contact_info_type_{0}", index);
                    string typeTitle = string.Format("Contact Info Type {0}", index);
                    resultLst.Add(new ReportFieldData(Contact_Info_View, infoColumn, infoTitle, typeof(string)));
                    resultLst.Add(new ReportFieldData(Contact_Info_View, typeColumn, typeTitle, typeof(string)));
                }
                resultLst.Add(new ReportFieldData(Contact_Info_View, "owner_id", "Owner Id", typeof(string)));

                return resultLst.ToArray();
            }
        }
    }
}
