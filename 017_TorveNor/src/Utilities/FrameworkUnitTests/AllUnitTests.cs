/*
 * Report data source that lists every framework unit test from UnitTestController, registered
 * under Infrastructure / Unit Tests. GetData takes the base table and adds CurrentResult and
 * CurrentResultDetails columns, filled from each test's last result. ReportFields declares the
 * same two columns so reports can select them. Rows are keyed by ID, which GetEntities turns into
 * a FrameworkUnitTest action.
 */
using TorveNor.Design.Report;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TorveNor.Utilities.FrameworkUnitTests
{
    [AutoRegisterReportElement("Unit Tests", "Infrastructure", "Unit Tests")]
    public class AllUnitTests : ObjectCustomDataSource<FrameworkUnitTest>, IReportFilterActionProvider
    {
        /// <summary>
        /// Table name given to the two added report fields, the short name of the type.
        /// </summary>
        private static readonly string Table_Name = typeof(FrameworkUnitTest).Name;

        public override object[] GetObjectsForReport()
        {
            return UnitTestController.GetAllUnitTests();
        }

        public override bool FlattenRelatedObjects => false;

        public EntityReportAction[] GetEntities(DataRow data)
        {
            return new[] { new EntityReportAction(typeof(FrameworkUnitTest), data["ID"] as string) };
        }

        public string[] GetKeyFields()
        {
            return new[] { "ID" };
        }

        public override DataTable GetData(DataTable table, IReportFilter[] filters, int? limitCount, int pageIndex)
        {
            var dataTable = base.GetData(table, filters, limitCount, pageIndex);

            dataTable.Columns.Add(new DataColumn("CurrentResult", typeof(string)));
            dataTable.Columns.Add(new DataColumn("CurrentResultDetails", typeof(string)));

            foreach (DataRow row in dataTable.Rows)
            {
                var result =
                    UnitTestController.GetLastTestResult(row["ClassName"] as string, row["MethodName"] as string);
                // A test with no recorded result keeps DBNull in both new columns, and null
                // details become an empty string.
                if (result != null)
                {
                    row["CurrentResult"] = result.Result.ToString();
                    row["CurrentResultDetails"] = result.Details ?? string.Empty;
                }
            }
            return dataTable;
        }

        /// <summary>
        /// Builds a new array on each read: the base fields plus the two columns that GetData adds.
        /// </summary>
        public override ReportFieldData[] ReportFields =>
            new List<ReportFieldData>(base.ReportFields)
            {
                new ReportFieldData(Table_Name, "CurrentResult", "Current Result", typeof(string)),
                new ReportFieldData(Table_Name, "CurrentResultDetails", "Current Result Details", typeof(string)),
            }.ToArray();
    }
}
