/*
 * Toolbar shown in full, in simple form, or not at all.
 */
namespace NorbeTix.UI.Controls.RichText
{
    public enum ToolbarDisplayMode
    {
        Full,
        Simple,
        None
    }
}
