/*
 * Exposes the captured error events to the report designer as a data source named in the
 * attribute, reading its rows from the snapshot taken by CatchExceptionEvents.GetLogData.
 */
namespace TorveNor.Utilities.Profiler.Control
{
    using TorveNor.Design.Report;
    using TorveNor.ServiceLayer.Services.ConfigurationStorage;

    [AutoRegisterReportElement("Events Data Source", "Infrastructure")]
    public class EventsDataSource : ObjectCustomDataSource<LogData>
    {
        public override object[] GetObjectsForReport()
        {
            var result = CatchExceptionEvents.GetLogData();
            return result;
        }

        public override bool FlattenRelatedObjects
        {
            get
            {
                return false;
            }
        }
    }
}
