/*
 * Flags combine one horizontal and one vertical position, for example Left|Top = 9.
 */
using System;

namespace NorbeTix.UI.Core.FormDesignerModel
{
    [Flags]
    public enum SilverFormComponentPosition
    {
        None = 0,

        Left = 1,
        Center = 2,
        Right = 4,

        Top = 8,
        Middle = 16,
        Bottom = 32
    }

}
