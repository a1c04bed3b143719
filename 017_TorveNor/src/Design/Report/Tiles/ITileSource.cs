/*
 * A report data source and filter that also supplies its tile providers.
 */
namespace TorveNor.Design.Report.Tiles
{
    public interface ITileSource : IReportDataSource, IReportFilter
    {
        ITileProvider[] GetTileProviders();
    }
}
