/*
 * Ways a calendar row's height is chosen; GrowToFit displays as "Grow To Fit".
 */
using System.ComponentModel;

namespace NorbeTix.UI.Controls.CalendarViews
{
    public enum RowSizeMode
    {
        Auto,
        Specified,
        [Description("Grow To Fit")]
        GrowToFit
    }

}
