namespace TorveNor.Design.Report
{
    /// <summary>
    /// These are filters that are aware of the parent folder and allow for the filter to not care about
    /// </summary>
    public interface IFolderAwareFilter
    {
        /// <summary>
        /// Id of the parent folder, set by the host.
        /// </summary>
        string FolderId { get; set; }
    }
}
