namespace TorveNor.Design.Report
{
    /// <summary>
    /// A little better naming in the design side to better support extensibility
    /// </summary>
    public interface IReportDataSourceDateHandler
    {
        /// <summary>
        /// Return true for a field whose dates should not be time-zone translated.
        /// </summary>
        bool ExcludeFromDateTranslation(string name);
    }
}
