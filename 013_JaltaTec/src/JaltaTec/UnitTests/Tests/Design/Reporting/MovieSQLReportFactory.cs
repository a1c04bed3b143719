/*
 * Builds report definitions for the tests: one made in code over the movie data source, and one
 * loaded from stored configuration by id.
 */
using System.Linq;
using static TorveNor.Design.ConfigurationStorage.DataGraph;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;

namespace JaltaTec.UnitTests.Tests.Design.Reporting
{
    internal static class MovieSQLReportFactory
    {
        internal static ReportDefinition CreateMovieReport()
        {
            MovieDataSource movieDataSource = new MovieDataSource();

            ReportDefinition reportDefinition = new ReportDefinition();
            // The data source is added as the report's filter, and every field it offers becomes a
            // column, in the order ReportFields lists them.
            reportDefinition.AddFilter((IReportFilter)movieDataSource, false);

            foreach (ReportFieldData reportField in movieDataSource.ReportFields)
                reportDefinition.Columns = reportDefinition.Columns.Concat(new[] { new ReportColumn(reportField) }).ToArray();

            return reportDefinition;
        }

        internal static ReportDefinition GetReportDefinition(AbstractUserContext user, string reportId)
        {
            ElementRegistration info = ConfigurationStorageService.GetInternal(user, reportId, false);
            byte[] data = ConfigurationStorageService.Instance.GetConfigurationData(user, reportId);
            ReportDefinition reportDefinition = new ReportDefinition();
            // Reads the stored configuration bytes for reportId and deserializes them into a new
            // ReportDefinition.
            ObjectGraphSerializer.Deserialize<ReportDefinition>(data, reportDefinition, ReferenceUpdatePolicy.ForceUpdate);
            
            return reportDefinition;
        }
    }
}
