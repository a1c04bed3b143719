/*
 * Enumerates eight places a view can be shown, from Maximized and Center through top and bottom
 * positions to Inline; each member's Description attribute supplies a spaced label such as Top
 * Left.
 */
using System.ComponentModel;
using System.Web;

namespace ZalvoVia.Mvc.Host.Models
{
    public enum DisplayLocation
    {
        [Description("Maximized")]
        Maximized,
        [Description("Center")]
        Center,
        [Description("Top Left")]
        TopLeft,
        [Description("Top Center")]
        TopCenter,
        [Description("Top Right")]
        TopRight,
        [Description("Bottom Left")]
        BottomLeft,
        [Description("Bottom Right")]
        BottomRight,
        [Description("Inline")]
        Inline
    }
}
