/*
 * Vertical label alignment choices; Default is the zero value.
 */
using System;

namespace TorveNor.Design.Properties
{
    public enum LabelVerticalAlignment
    {
        Default,
        Top,
        Middle,
        Bottom
    }
}
