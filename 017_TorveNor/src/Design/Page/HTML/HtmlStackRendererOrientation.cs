/*
 * Two stacking directions; Vertical is value 0 and so the default.
 */
namespace TorveNor.Design.Page.HTML
{
    public enum HtmlStackRendererOrientation
    {
        Vertical,
        Horizontal
    }
}
