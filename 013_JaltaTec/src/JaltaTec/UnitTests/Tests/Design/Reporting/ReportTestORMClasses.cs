/*
 * Defines report test fixtures: an ORM entity that seeds two rows while its table is empty, two
 * ORM report sources that join their own table on first_field, a custom source that pages
 * tests_dvd_titles with SQL, and an object source read from a CSV file. The join sources act as
 * filters: FilterApplies accepts any select that has a first_field column. Apply then adds an
 * inner join, or hands the call to the base class when the primary table is the source's own table
 * or the column is missing. The paging source builds its columns from ReportFields and fills rows
 * by position from the query result.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Report;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report.Service.ORMFilters;
using System.Data.SqlClient;
using System.Data;
using TorveNor.ServiceLayer.Services.ContextData;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TorveNor.ServiceLayer;
using TorveNor;

namespace JaltaTec.UnitTests.Tests.Design.Reporting
{

    [DataContract]
    [ORMEntity]
    public class ReportTestORMTypeB : BaseORMEntity, IInitializable
    {

        [ORMPrimaryKeyFieldAttribute]
        [DataMember]
        public string Id { get; set; }
        [ORMField]
        [DataMember]
        public string FirstField{get;set;}
        [ORMField]
        [DataMember]
        public string AdditionalField { get; set; }

        [ORMField]
        [DataMember]
        public string ThirdField { get; set; }

        /// <summary>
        /// Seeds data only while the table holds no rows, so a second run adds nothing; each seeded
        /// row gets a fresh Guid id and leaves ThirdField unset.
        /// </summary>
        public void Initialize()
        {
            ORM<ReportTestORMTypeB> objORM = new ORM<ReportTestORMTypeB>();

            if (objORM.GetCount() == 0)
            {
                objORM.Store(new ReportTestORMTypeB() {Id = Guid.NewGuid().ToString(), FirstField = "I am from A", AdditionalField = "I am from B"});
                objORM.Store(new ReportTestORMTypeB() { Id = Guid.NewGuid().ToString(), FirstField = "I am also from A", AdditionalField = "I am also from B" });
            }
        }
    }

    [AutoRegisterReportElement("Report Type A", "Unit Test/Reporting")]
    public class ReportTypeADataSource : BaseORMReportSource<ReportTestORMTypeA>
    {
        public ReportTypeADataSource()
        {
            this.ExposeActions = true;
        }

        public override void Apply(CompositeSelectStatement statement)
        {
            //If this filter does not apply, it will be called once with a null schema. We ignore this call.
            if (statement != null && statement.PrimaryTable != null && statement.PrimaryTable.TableName != "report_test_ormtypea" && null != statement.AllFields.FirstOrDefault(x => x.FieldName == "first_field"))
            {
                // Joins report_test_ormtypea on equal first_field values, with the left side
                // qualified by the primary table's name: with primary table report_test_ormtypeb,
                // the condition is report_test_ormtypeb.first_field =
                // report_test_ormtypea.first_field.
                CompositeSelectStatement.JoinDefinition joinDef
                    = new CompositeSelectStatement.JoinDefinition(
                        CompositeSelectStatement.JoinType.InnerJoin
                        , new CompositeSelectStatement.TableDefinition("report_test_ormtypea") { AllFields = true }
                        , new AndWhereSet(new FieldToFieldWhereCondition(string.Format("{0}.first_field", statement.PrimaryTable.TableName), "report_test_ormtypea.first_field"
                        , QueryMatchType.Equals)));
                statement.JoinList.Add(joinDef);
            }
            else
            {
                base.Apply(statement);
            }
        }

        /// <summary>
        /// Accepts any select whose field list contains first_field, whatever its table; for a null
        /// select, a null field list or a missing column, the base class decides.
        /// </summary>
        public override bool FilterApplies(CompositeSelectStatement jSelect)
        {
            if (jSelect != null && jSelect.AllFields != null)
            {
                if (jSelect.AllFields.FirstOrDefault(x => x.FieldName == "first_field") != null)
                {
                    return true;
                }


            }
            return base.FilterApplies(jSelect);
        }

    }

    [AutoRegisterReportElement("Report Type B", "Unit Test/Reporting")]
    public class ReportTypeBDataSource : BaseORMReportSource<ReportTestORMTypeB>
    {
        public ReportTypeBDataSource()
        {
            this.ExposeActions = true;

        }
        /// <summary>
        /// Mirrors the Type A source with report_test_ormtypeb as the joined table; when the
        /// primary table is report_test_ormtypeb itself, or no first_field column exists, the base
        /// class handles the call.
        /// </summary>
        public override void Apply(CompositeSelectStatement statement)
        {
            //If this filter does not apply, it will be called once with a null schema. We ignore this call.
            if (statement != null && statement.PrimaryTable != null && statement.PrimaryTable.TableName != "report_test_ormtypeb" && null != statement.AllFields.FirstOrDefault(x => x.FieldName == "first_field"))
            {
                CompositeSelectStatement.JoinDefinition joinDef
                    = new CompositeSelectStatement.JoinDefinition(
                        CompositeSelectStatement.JoinType.InnerJoin
                        , new CompositeSelectStatement.TableDefinition("report_test_ormtypeb") { AllFields = true }
                        , new AndWhereSet(new FieldToFieldWhereCondition(string.Format("{0}.first_field", statement.PrimaryTable.TableName), "report_test_ormtypeb.first_field"
                        , QueryMatchType.Equals)));
                statement.JoinList.Add(joinDef);
            }
            else
            {
                base.Apply(statement);
            }
        }

        public override bool FilterApplies(CompositeSelectStatement jSelect)
        {

            if (jSelect != null && jSelect.AllFields != null)
            {
                if (jSelect.AllFields.FirstOrDefault(x => x.FieldName == "first_field") != null)
                {
                    return true;
                }
            }
            return base.FilterApplies(jSelect);

        }


    }

    [AutoRegisterReportElement("Movie Data with Server-Side Paging", "Custom")]
    [Writable]
    public class ServerSidePagingDataSource : AbstractCustomDataSource, ICustomReportDataSourceWithPaging
    {
        /// <summary>
        /// The order of these five fields must match the order of the fields added to the select in
        /// GetDataForPage, because reader values are copied by position.
        /// </summary>
        public override ReportFieldData[] ReportFields
        {
            get
            {
                return new ReportFieldData[]{
                    new ReportFieldData("tests_dvd_titles", "DVD_Title", "DVD Title", typeof(string)),
                    new ReportFieldData("tests_dvd_titles", "Studio", "Studio", typeof(string)),
                    new ReportFieldData("tests_dvd_titles", "DVD_ReleaseDate", "DVD ReleaseDate", typeof(DateTime)),
                    new ReportFieldData("tests_dvd_titles", "Favorite", "Favorite", typeof(bool)), 
                    new ReportFieldData("tests_dvd_titles", "Price", "Price", typeof(decimal))

                };
            }
        }

        /// <summary>
        /// This source is offered only for a report definition that has no other data sources or
        /// filters.
        /// </summary>
        public override bool Applies(ReportDefinition definition)
        {
            return !definition.HasDataSourcesOrFilters();
        }

        /// <summary>
        /// The count comes from a select over the whole tests_dvd_titles table, on a connection
        /// opened and closed within this call.
        /// </summary>
        public int? GetTotalNumberOfRows(IReportFilter[] filters)
        {
            CompositeSelectStatement selectStatement = new CompositeSelectStatement(new CompositeSelectStatement.TableDefinition("tests_dvd_titles"));
            
            using (SqlConnection conn = new SqlConnection(DynamicORM.ConnectionString))
            {
                conn.Open();
                return Convert.ToInt32(selectStatement.GetQueryCount(conn));
            }
        }

        /// <summary>
        /// The report reads a paging source through GetDataForPage; this is the interface's older
        /// entry, one page without sorting.
        /// </summary>
        public override DataTable GetData(DataTable currentTable, IReportFilter[] filters, int? limitCount, int pageIndex)
        {
            // Empty sorting and a null row handler mean GetDataForPage sets a server-side Top
            // limit for this page.
            return GetDataForPage(currentTable, filters, limitCount, pageIndex, new DataPair[0], null);
        }

        public DataTable GetDataForPage(DataTable table, IReportFilter[] filters, int? limitCount, int pageIndex, DataPair[] sortingInfo, Func<DataRow, bool> rowHandler)
        {
            if (null == table)
            {
                table = new DataTable();                
            }
            table.Columns.AddRange(GetColumnsFromReportFields(this.ReportFields));

            //Creates the query
            CompositeSelectStatement selectStatement = new CompositeSelectStatement(new CompositeSelectStatement.TableDefinition("tests_dvd_titles"));
            selectStatement.PrimaryTable.Fields.Add(new CompositeSelectStatement.FieldDefinition("DVD_Title"));
            selectStatement.PrimaryTable.Fields.Add(new CompositeSelectStatement.FieldDefinition("Studio"));
            selectStatement.PrimaryTable.Fields.Add(new CompositeSelectStatement.FieldDefinition("DVD_ReleaseDate"));
            selectStatement.PrimaryTable.Fields.Add(new CompositeSelectStatement.FieldDefinition("Favorite"));
            selectStatement.PrimaryTable.Fields.Add(new CompositeSelectStatement.FieldDefinition("Price"));

            //Adds sorting info 
            foreach (DataPair dataPair in sortingInfo)
            {
                // Each pair gives a column name and a sort order; the order's text must parse as
                // an ORMResultOrder name, or that pair is skipped without error.
                ORMResultOrder sortOrder;
                if (Enum.TryParse(dataPair.OutputValue?.ToString(), out sortOrder))
                {
                    selectStatement.OrderBy.Add(dataPair.Name, sortOrder);
                }
            }

            // skip is the number of accepted rows to pass over before the page starts: limitCount
            // 10 and pageIndex 2 give 20, and Top becomes 30. A null limitCount leaves skip null.
            int? skip = null;
            if (limitCount != null)
            {
                skip = pageIndex * limitCount;
            }
            //If there is no row handler, get the server to do paging by setting a Top limit of (pageIndex + 1)*pageSize
            if (rowHandler == null && limitCount != null)
                selectStatement.Top = (pageIndex + 1) * limitCount;

            //Reads the data
            using (SqlConnection conn = new SqlConnection(DynamicORM.ConnectionString))
            {
                conn.Open();
                IDataReader reader = selectStatement.GetQueryResult(conn);
                // count includes the accepted rows that were skipped, and a row is added only once
                // count has reached skip.
                int count = 0;
                // The loop stops once the table holds limitCount rows, and rows already in a
                // passed-in table count toward that limit. With a null limitCount the lifted
                // comparison is false, so the reader is read to the end.
                while (reader.Read())
                {
                    //Don't read more than pageSize rows
                    if (table.Rows.Count >= limitCount)
                        break;
                    //Creates the new row and inserts it into the datatable
                    DataRow row = table.NewRow();
                    for (int i = 0; i < this.ReportFields.Length; i++)
                    {
                        row[this.ReportFields[i].FieldName] = reader[i];
                    }
                    //If the row handler returns true (which it will when there is no row handler since we don't need to filter in memory) the row will be added to the table
                    if (rowHandler == null || rowHandler(row))
                    {
                        // With skip 20 and limitCount 10, accepted rows 0 to 19 only raise count
                        // and rows 20 to 29 are added. With a handler, the next read then breaks;
                        // without one, Top 30 ends the reader at the same point.
                        if (null == skip || count >= skip)
                        {
                            table.Rows.Add(row);
                        }
                        count++;
                    }
                }
            }
            return table;
        }

    }

    /// <summary>
    /// Row shape for the CSV-backed source: a date and a decimal value.
    /// </summary>
    [DataContract]
    public class DateAndValue
    {
        [DataMember]
        public decimal Value { get; set; }
        [DataMember]
        public DateTime Date { get; set; }
    }

    [AutoRegisterReportElement("Unit Tests Custom Data Source", "Infrastructure")]
    public class UnitTestsCustomDataSource : ObjectCustomDataSource<DateAndValue>
    {
        /// <summary>
        /// Filled on the first GetObjectsForReport call; LoadData never returns null, so the file
        /// is read at most once per instance, even when it is missing.
        /// </summary>
        private object[] data;

        public override object[] GetObjectsForReport()
        {
            if (data == null) data = LoadData();

            return data;
        }

        public override Boolean FlattenRelatedObjects { get { return false; } }

        /// <summary>
        /// Reads custom_data.csv relative to the working directory, one object per line, and
        /// returns an empty array when the file is missing. The first column is parsed as a
        /// DateTime and the second as a decimal, both with the invariant culture, and a value that
        /// fails to parse throws out of the load.
        /// </summary>
        static DateAndValue[] LoadData()
        {
            List<DateAndValue> model = new List<DateAndValue>();

            string fileName = Path.Combine(".\\Modules", "Decisions.UnitTests", "Resources", "custom_data.csv");
            if (File.Exists(fileName))
            {
                using(var fs = (File.Open(fileName, FileMode.Open, FileAccess.Read)))                
                using (StreamReader rdr = new StreamReader(fs))
                {
                    string row;
                    while ((row = rdr.ReadLine()) != null)
                    {
                        string[] cols = row.Split(',');
                        DateAndValue value = new DateAndValue();
                        // Split always yields at least one element, so the date is always parsed,
                        // and a line with one column leaves Value at 0.
                        if (cols.Length >= 1) value.Date = DateTime.Parse(cols[0], CultureInfo.InvariantCulture);
                        if (cols.Length >= 2) value.Value = decimal.Parse(cols[1], CultureInfo.InvariantCulture);
                        model.Add(value);
                    }
                }
            }

            return model.ToArray();
        }
    }

}
