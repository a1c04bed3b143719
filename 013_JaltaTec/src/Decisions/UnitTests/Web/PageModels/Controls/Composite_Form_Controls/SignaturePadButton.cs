/*
 * Names the two buttons a signature pad offers: Clear and Undo.
 */
namespace Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls
{
    public enum SignaturePadButton
    {
        Clear, Undo
    }
}
