/*
 * Flag set choosing which corners to use; All is 2+4+8+16, the four combined.
 */
using System;

namespace NorbeTix.UI.Controls
{
    [Flags]
    public enum Corners
    {
        None = 0,
        UseTopLeft = 2,
        UseTopRight = 4,
        UseBottomLeft = 8,
        UseBottomRight = 16,
        All = 30
    }
}
