/*
 * Horizontal bits 1, 2 and 4 and vertical bits 8, 16 and 32 combine; for example, Center|Middle is
 * 18.
 */
using System;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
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
