/*
 * Registers a report data source over MovieData rows under the same name held in
 * DataSourceRegistrationName, and turns on ExposeActions in its constructor.
 */
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace JaltaTec.UnitTests.Tests.Design.Reporting
{
    [Writable]
    [AutoRegisterReportElement("Movie Data Source", new string[] { "Infrastructure" })]
    public class MovieDataSource : BaseORMReportSource<MovieData>
    {
        public const string DataSourceRegistrationName = "Movie Data Source";

        public MovieDataSource()
        {
            this.ExposeActions = true;
        }
    }
}
