using System;

namespace NorbeTix.UI.Forms
{
    /// <summary>
    /// The edges at which the designer lets a form element be resized. Vertical and Horizontal
    /// combine the two edges of that direction.
    /// </summary>
    [Flags]
    public enum ResizeDirection
    {
        None = 0,
        Top = 1,
        Right = 2,
        Bottom = 4,
        Left = 8,
        Vertical = Top | Bottom,
        Horizontal = Left | Right,
        All = Vertical | Horizontal
    }
}
