/*
 * Three visibility states for a data structure editor's action bar.
 */
namespace JaltaTec.UnitTests.Web.PageModels.Editors.Data_Structure_Editor
{
    public enum ActionBarVisibilty
    {
        Show,
        Hide,
        Collapse
    }
}
