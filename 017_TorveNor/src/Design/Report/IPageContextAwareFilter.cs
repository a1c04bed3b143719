namespace TorveNor.Design.Report
{
    /// <summary>
    /// These are filters that are aware of the page and allow for further filtering
    /// </summary>
    public interface IPageContextAwareFilter
    {
        /// <summary>
        /// Id of the page context the filter runs in.
        /// </summary>
        string PageContextId { get; set; }
    }
}
