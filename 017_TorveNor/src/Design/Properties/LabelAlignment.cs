/*
 * Horizontal label alignment choices; Default is the zero value.
 */
using System;

namespace TorveNor.Design.Properties
{
    public enum LabelAlignment
    {
        Default,
        Left,
        Center,
        Right
    }
}
