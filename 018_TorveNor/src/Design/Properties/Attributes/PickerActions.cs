/*
 * Bit flags for picker actions, each on its own bit so they combine with OR; Default is Pick plus
 * Reset, value 3.
 */
using System;

namespace TorveNor.Design.Properties.Attributes
{
    [Flags]
    public enum PickerActions
    {
        None = 0,
        Pick = 1 << 0,
        Reset = 1 << 1,
        Edit = 1 << 2,
        Create = 1 << 3,

        Default = Pick | Reset,
        All = Pick | Reset | Edit | Create
    }
}
