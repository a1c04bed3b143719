/*
 * Bit flags naming picker folder groups; All is its own bit (64), not the union of the rest, so
 * DefaultShow is every bit but Shared, 95, and DefaultExpand is 2+4+16 = 22.
 */
using System;

namespace TorveNor.Design.Properties.Attributes
{
    [Flags]
    public enum PickerFolders
    {
        None = 0,
        Recent = 1 << 0,
        Favorites = 1 << 1,
        Root = 1 << 2,
        Parent = 1 << 3,
        Current = 1 << 4,
        Shared = 1 << 5,
        All = 1 << 6,

        DefaultShow = Recent | Favorites | Root | Parent | Current | All,
        DefaultExpand = Favorites | Root | Current
    }
}
