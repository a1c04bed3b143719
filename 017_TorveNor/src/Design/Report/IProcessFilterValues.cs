using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Report
{
    /// <summary>
    /// Marker for processing the filter object
    /// </summary>
    public interface IProcessFilterValues
    {
        /// <summary>
        /// Receives filter values as name/value pairs.
        /// </summary>
        void ProcessFilterValues(DataPair[] dps);
    }
}
