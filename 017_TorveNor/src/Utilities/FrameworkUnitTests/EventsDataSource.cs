/*
 * Report data source identical to UnitTestResultDataSource, with nothing added.
 */
using TorveNor.Design.Report;

namespace TorveNor.Utilities.FrameworkUnitTests
{
    public class EventsDataSource : UnitTestResultDataSource
    {
    }
}
