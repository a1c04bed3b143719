/*
 * Cell sizing modes; every member except Stretch carries Description display text.
 */
using System.ComponentModel;

namespace NorbeTix.UI.Controls.Matrix
{
    public enum MatrixCellSizeMode
    {
        [Description("Auto Size")]
        Auto = 0,

        Stretch = 1,

        [Description("Use Specified Minimum")]
        UseMinimum = 2,

        [Description("Use Specified Value")]
        UseValue = 3

    }
}
