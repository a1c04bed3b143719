/*
 * Filter fed from a URL. It reads a query string, gives example parameters and describes its data.
 */
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Report
{
    public interface IURLAwareReportFilter
    {
        string GetExampleQueryParameters();
        void ProcessQueryString(string queryString);
        DataDescription[] GetFilterDataDescription();
    }
}
