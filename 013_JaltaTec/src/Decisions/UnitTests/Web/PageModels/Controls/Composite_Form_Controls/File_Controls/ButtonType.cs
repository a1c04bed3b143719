/*
 * Names the forms a file control's button can take: button, link or clip.
 */
namespace Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls.File_Controls
{
    public enum ButtonType
    {
        Button, Link, Clip
    }
}
