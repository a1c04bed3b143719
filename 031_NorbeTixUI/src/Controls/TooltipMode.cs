/*
 * Tooltips shown never, automatically, or always.
 */
namespace NorbeTix.UI.Controls
{
    public enum TooltipMode
    {
        None,
        Auto,
        Always
    }
}
