/*
 * Produces a report about reports. For each element registration flagged as a report, it tries to
 * load the definition and writes rows with its name, folder, id, load result, type, audit dates
 * and users, SQL, fields and data sources. The OutputType setting chooses between one row per
 * report, one row per data source, or one row per field. In every mode, SetupRow fills the
 * report-level columns. ReportFields defines the columns that GetData adds to the table, so the
 * names there must match the string keys written into each row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report;
using TorveNor.Design.Properties;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    /// <summary>
    /// This is a custom data source report generating report structure data
    /// </summary>

    [Writable]
    [AutoRegisterReportElement("Report Structure Report", "Infrastructure")]
    public class ReportStructureReport : AbstractCustomDataSource
    {
        public ReportStructureReport()
            : base()
        {
        }


        /// <summary>
        /// Applies only to report definitions without filters; a null filter array counts as having
        /// none.
        /// </summary>
        public override bool Applies(ReportDefinition definition)
        {
            return definition.Filters == null || definition.Filters.Length == 0;
        }
        public override DataTable GetData(DataTable table, IReportFilter[] filters, int? limitCount, int pageIndex)
        {
            // A null table is replaced by a new one named Data. A table that is passed in must not
            // already contain these column names, since adding a duplicate column name throws.
            if (table == null)
                table = new DataTable("Data");

            // Columns for the structure of a report
            foreach (ReportFieldData field in this.ReportFields)
            {
                // Adds all 18 columns, including the data-source and field columns, which stay
                // unset in the other modes.
                table.Columns.Add(field.Name, field.DataType);
            }
            
            ORM<ElementRegistration> reportElements = new ORM<ElementRegistration>();

            // Get Elements that are reports
            foreach (ElementRegistration element in reportElements.Fetch(new WhereCondition[] { new FieldWhereCondition("is_report", QueryMatchType.Equals, true) }, false, false))
            {
                string exceptionCaught = null;
                ReportDefinition reportDefinition = null;

                // Create Object, which is what we're mainly performing reflection on
                try
                {
                    // A definition that fails to load does not stop the report. The exception text
                    // is kept for the LoadException column, and the report still gets a basic row.
                    reportDefinition = element.CreateObject<ReportDefinition>();
                }
                catch (Exception e)
                {
                    exceptionCaught = e.ToString();
                }

                // Basic Report Info
                string reportName = element.EntityName;
                // A registration without a folder shows the literal text null.
                string reportFolder = element.GetFolder() != null ? element.GetFolder().FullPath : "null";
                string reportId = element.ComponentRegistrationId;
                bool canLoad = reportDefinition != null;
                string reportType = "";

                if (reportDefinition != null)
                {
                    // A report with any custom data sources is typed Custom; otherwise it is SQL.
                    // Reports that failed to load keep an empty type.
                    reportType = reportDefinition.GetCustomDataSources() != null && reportDefinition.GetCustomDataSources().Length > 0 ? "Custom" : "SQL";
                }

                DateTime dateCreated = element.CreatedOnDate;
                DateTime dateModified = element.ModifiedDate;
                string createdBy = element.CreatedBy;
                string modifiedBy = element.ModifiedBy;

                // SQL
                string SQL = "";
                try
                {
                    // Any error here, including the one raised when the definition failed to load,
                    // leaves SQL as an empty string.
                    SQL = reportDefinition.GetSqlStatement().GetSql();
                }
                catch
                { }


                // All Declared Fields
                List<string> reportFieldNames = new List<string>();
                string allFields;
                try
                {
                    // Field names are collected on a best-effort basis: if listing fails partway,
                    // the names gathered so far are still joined.
                    foreach (ReportFieldDataInfo field in reportDefinition.GetReportFields())
                    {
                        reportFieldNames.Add(field.Name);
                    }
                }
                catch
                { }
                // Joined with a comma and a space; for example, fields Name and Amount give "Name,
                // Amount".
                allFields = String.Join(", ", reportFieldNames.ToArray());


                // All Data Sources
                List<string> dataSourceNames = new List<string>();
                try
                {
                    // Lists every filter, not only data sources, so AllDataSources can hold more
                    // names than the per-source rows written below.
                    foreach (IReportFilter reportFilter in reportDefinition.Filters) dataSourceNames.Add(reportFilter.Name);
                }
                catch { }
                string allDataSources = String.Join(", ", dataSourceNames.ToArray());


                // Outputting Rows

                // Basic Output/Not a ReportDefinition
                if (reportDefinition == null || OutputType == ReportStructureOutputType.Basic)
                {
                    DataRow row = table.NewRow();
                    SetupRow(createdBy, dateModified, dateCreated, modifiedBy,
                             allDataSources, allFields, SQL, reportFolder, reportName, row,
                             reportId, reportType, exceptionCaught, canLoad);

                    table.Rows.Add(row);
                }
                // All Data Sources
                else if (this.OutputType == ReportStructureOutputType.DataSources)
                {
                    // Loading Filters
                    if (reportDefinition.Filters != null)
                        foreach (IReportFilter filter in reportDefinition.Filters)
                        {
                            // Only filters that are ICustomReportDataSource or IReportDataSource
                            // produce rows, and a report with none gets no rows in this mode. For
                            // example, 3 filters of which 2 are data sources give 2 rows, each
                            // repeating the report-level columns.
                            if (filter is ICustomReportDataSource || filter is IReportDataSource)
                            {
                                DataRow row = table.NewRow();
                                SetupRow(createdBy, dateModified, dateCreated, modifiedBy,
                                         allDataSources, allFields, SQL, reportFolder, reportName, row,
                                         reportId, reportType, exceptionCaught, canLoad);

                                row["DataSourceName"] = filter.Name;
                                row["DataSourceTypeName"] = filter.GetType().Name;

                                table.Rows.Add(row);
                            }
                        }

                }
                else if (this.OutputType == ReportStructureOutputType.Fields)
                {
                    // In Fields mode, a null field list produces no rows for that report.
                    if (reportDefinition.GetReportFields() != null)
                        foreach (ReportFieldDataInfo field in reportDefinition.GetReportFields())
                        {
                            DataRow row = table.NewRow();
                            SetupRow(createdBy, dateModified, dateCreated, modifiedBy,
                                     allDataSources, allFields, SQL, reportFolder, reportName, row,
                                     reportId, reportType, exceptionCaught, canLoad);

                            row["FieldName"] = field.Name;
                            // A missing data type or table name is written as an empty string
                            // rather than left unset.
                            row["FieldType"] = field.DataType == null ? "" : field.DataType.Name;
                            row["FieldTableName"] = field.TableName != null ? field.TableName : "";

                            table.Rows.Add(row);
                        }
                }

            }

            return table;
        }

        /// <summary>
        /// Writes the 13 report-level columns shared by all modes; the data-source and field
        /// columns are left for the caller to fill.
        /// </summary>
        private static void SetupRow(string createdBy, DateTime dateModified, DateTime dateCreated, string modifiedBy, 
                                     string allDataSources, string allFields, string SQL, string reportFolder, string reportName, DataRow row, 
                                     string reportId, string reportType, string loadException, bool canLoad)
        {
            row["ReportName"] = reportName;
            row["ReportFolder"] = reportFolder;
            row["ReportId"] = reportId;
            row["CanLoad"] = canLoad;
            row["LoadException"] = loadException;
            row["ReportType"] = reportType;
            row["DateCreated"] = dateCreated;
            row["DateModified"] = dateModified;
            row["CreatedBy"] = createdBy;
            row["ModifiedBy"] = modifiedBy;
            row["SQL"] = SQL;
            row["AllFields"] = allFields;
            row["AllDataSources"] = allDataSources;
        }

        [WritableValue]
        private ReportStructureOutputType outputType = ReportStructureOutputType.DataSources;

        [PropertyClassification("Configuration")]
        public ReportStructureOutputType OutputType
        {
            get { return this.outputType; }
            set { this.outputType = value; }
        }

        /// <summary>
        /// A new array is built on each read, and its order is the column order of the table.
        /// </summary>
        public override ReportFieldData[] ReportFields
        {
            get
            {
                return new List<ReportFieldData>()
                {
                    new ReportFieldData("Data", "ReportName", typeof(string)),
                    new ReportFieldData("Data", "ReportFolder", typeof(string)),
                    new ReportFieldData("Data", "ReportId", typeof(string)),
                    new ReportFieldData("Data", "CanLoad", typeof(bool)),
                    new ReportFieldData("Data", "LoadException", typeof(string)),
                    new ReportFieldData("Data", "ReportType", typeof(string)),
                    new ReportFieldData("Data", "DateCreated", typeof(DateTime)),
                    new ReportFieldData("Data", "DateModified", typeof(DateTime)),
                    new ReportFieldData("Data", "CreatedBy", typeof(string)),
                    new ReportFieldData("Data", "ModifiedBy", typeof(string)),
                    new ReportFieldData("Data", "SQL", typeof(string)),
                    new ReportFieldData("Data", "AllFields", typeof(string)),
                    new ReportFieldData("Data", "AllDataSources", typeof(string)),
                    new ReportFieldData("Data", "DataSourceName", typeof(string)),
                    new ReportFieldData("Data", "DataSourceTypeName", typeof(string)),
                    new ReportFieldData("Data", "FieldName", typeof(string)),
                    new ReportFieldData("Data", "FieldType", typeof(string)),
                    new ReportFieldData("Data", "FieldTableName", typeof(string))
                }.ToArray();
            }
        }

    }
}
