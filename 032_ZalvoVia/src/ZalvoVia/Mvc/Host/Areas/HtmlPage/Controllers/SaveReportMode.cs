/*
 * Three ways to save a report: overwrite it, save to a shared folder, or save a personal copy.
 */
namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers
{
    public enum SaveReportMode
    {
        OverrideCurrentReport,
        SaveAsInSharedFolder,
        SaveAsMyCopy
    }
}
