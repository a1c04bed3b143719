/*
 * Supplies report data by running a user-written SQL query against Oracle and copying selected
 * columns into a DataTable. FieldsToReturn drives both sides. ReportFields turns each entry into a
 * field of one fixed table name, typed from the entry's declared data type. GetData builds its
 * columns from those fields and adds one row per record the reader returns, reading only the
 * listed columns by name.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using Oracle.ManagedDataAccess.Client;
using System.Linq;
namespace TorveNor.Design.Report.Service.Filters.CLCustomReportFilter
{
    [Writable()]
    [AutoRegisterReportElement("Raw Oracle Data Source", new string[] {"Database/Advanced"})]
    public class RawOracleSQLDataSource : AbstractCustomDataSource
    {

        [WritableValue()]
        public PlaceholderData[] FieldsToReturn { get; set; }


        // Every returned field is attributed to this one table name.
        private static string TABLENAME = "CUSTOMTABLE";
        [WritableValue()]
        public string SQL_QUERY { get; set; }


        // Offered only when there is no definition yet or the definition has no other data sources
        // or filters.
        public override bool Applies(ReportDefinition definition)
        {
            return definition == null || !definition.HasDataSourcesOrFilters();
        }

        public override DataTable GetData(DataTable table, IReportFilter[] filters, int? limitCount, int pageIndex)
        {
            // An empty query yields an empty table without opening a connection.
            if (string.IsNullOrEmpty(SQL_QUERY))
                return new DataTable();

            string connectionString = "";

            // Uses the ORM's connection string whenever one is configured.
            if (DynamicORM.ConnectionString != "")
                connectionString = DynamicORM.ConnectionString;

            var table1 = new DataTable();
            // Columns come from ReportFields, so their names match the DataName of each
            // FieldsToReturn entry that the loop below writes.
            table1.Columns.AddRange(GetColumnsFromReportFields(this.ReportFields));


            OracleConnection connection2 = new OracleConnection(connectionString);
            connection2.Open();

            try
            {
                OracleCommand oraCmd = connection2.CreateCommand();
                oraCmd.CommandText = SQL_QUERY;
                OracleDataReader oraDr = oraCmd.ExecuteReader();
                while (oraDr.Read())
                {
                    var row = table1.NewRow();
                    // A null FieldsToReturn still adds one row per record, but with no values set.
                    foreach (var field in FieldsToReturn ?? new PlaceholderData[0])
                    {
                        // Database nulls stay DBNull; any other value is written as the string
                        // from ToString().
                        if (oraDr[field.DataName] == DBNull.Value)
                        {
                            row[field.DataName] = DBNull.Value;
                        }
                        else
                        {
                            row[field.DataName] = oraDr[field.DataName].ToString();
                        }
                    }
                    table1.Rows.Add(row);
                }

                oraDr.Close();
            }
            finally
            {
                // The finally closes the connection even when the query or the reader throws.
                connection2.Close();
            }


            return table1;
        }

        public override ReportFieldData[] ReportFields
        {
            get {


                var result = new List<ReportFieldData>();

                if (FieldsToReturn != null)
                {
                    foreach (var item in FieldsToReturn)
                    {
                        // Each entry becomes a field of TABLENAME whose type is looked up by its
                        // declared data type name.
                        result.Add(new ReportFieldData(TABLENAME, item.DataName, TypeUtilities.FindTypeByFullName(item.DataType.GetTypeName(), true)));
                    }
                }



                return result.ToArray();
            
            
              
            
            
            }
        }
    }
}
