/*
 * Report data source that lists every recorded FrameworkUnitTestResult from UnitTestController,
 * registered under Infrastructure / Unit Tests.
 */
using TorveNor.Design.Report;

namespace TorveNor.Utilities.FrameworkUnitTests
{
    [AutoRegisterReportElement("Unit Test Results", "Infrastructure", "Unit Tests")]
    public class UnitTestResultDataSource : ObjectCustomDataSource<FrameworkUnitTestResult>, IReportFilterActionProvider
    {
        public override object[] GetObjectsForReport()
        {
            return UnitTestController.GetAllTestResults();
        }

        public override bool FlattenRelatedObjects => false;

        /// <summary>
        /// The row's ID is read with as string, so a non-string ID gives the
        /// FrameworkUnitTestResult action a null id.
        /// </summary>
        public EntityReportAction[] GetEntities(System.Data.DataRow data)
        {
            return new [] { new EntityReportAction(typeof(FrameworkUnitTestResult), data["ID"] as string) };
        }

        public string[] GetKeyFields()
        {
            return new [] { "ID" };
        }
    }
}
