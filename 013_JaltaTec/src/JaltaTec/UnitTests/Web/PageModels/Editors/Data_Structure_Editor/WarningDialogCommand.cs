/*
 * Yes and No answers for a warning dialog.
 */
namespace JaltaTec.UnitTests.Web.PageModels.Editors.Data_Structure_Editor
{
    public enum WarningDialogCommand { Yes, No }
}
