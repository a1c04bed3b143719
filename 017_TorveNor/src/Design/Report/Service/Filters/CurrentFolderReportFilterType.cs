/*
 * Which current-folder test a report filter applies: CheckAll, the folder id, or the folder name.
 */
namespace TorveNor.Design.Report.Service.Filters
{
    public enum CurrentFolderReportFilterType
    {
        CheckAll,
        FolderId,
        FolderName
    }
}
