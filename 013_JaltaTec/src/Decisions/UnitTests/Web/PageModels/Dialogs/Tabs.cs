/*
 * Names the Project, Recent and All tabs a dialog can show.
 */
namespace Decisions.UnitTests.Web.PageModels.Dialogs
{
    public enum Tabs
    {
        Project,
        Recent,
        All
    }
}
