/*
 * Flags for picker actions; Default is Pick|Reset (value 3), and All is 15, which holds every
 * action.
 */
using System;
namespace TorveNor.Design.Properties.Attributes
{
    [Flags]
    public enum PickerActions
    {
        None = 0,
        Pick = 1,
        Reset = 2,
        Edit = 4,
        Create = 8,
        Default = Pick | Reset,
        All = Pick | Reset | Edit | Create
    }
}
