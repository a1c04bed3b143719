/*
 * Flags enum of folder rights. Seven named rights use bits 0x01 to 0x40, and twenty custom
 * permissions use the next bits, up to 0x04000000. Rights combine with |; for example, View | Edit
 * = 0x04 | 0x08 = 0x0C. None is 0. All is 0x07FFFFFF, which sets exactly those 27 bits, so it
 * equals every defined right combined.
 */
using System;

namespace TorveNor.ServiceLayer.Services.Assignments
{
    [Flags]
    public enum AssignmentFolderRights
    {
        None = 0,
        Use = 0x00000001,
        Open = 0x00000002,
        View = 0x00000004,
        Edit = 0x00000008,
        Add = 0x00000010,
        Delete = 0x00000020,
        Administrate = 0x00000040,
        CustomPermission1 = 0x00000080,
        CustomPermission2 = 0x00000100,
        CustomPermission3 = 0x00000200,
        CustomPermission4 = 0x00000400,
        CustomPermission5 = 0x00000800,
        CustomPermission6 = 0x00001000,
        CustomPermission7 = 0x00002000,
        CustomPermission8 = 0x00004000,
        CustomPermission9 = 0x00008000,
        CustomPermission10 = 0x00010000,
        CustomPermission11 = 0x00020000,
        CustomPermission12 = 0x00040000,
        CustomPermission13 = 0x00080000,
        CustomPermission14 = 0x00100000,
        CustomPermission15 = 0x00200000,
        CustomPermission16 = 0x00400000,
        CustomPermission17 = 0x00800000,
        CustomPermission18 = 0x01000000,
        CustomPermission19 = 0x02000000,
        CustomPermission20 = 0x04000000,
        All = 0x07FFFFFF
    }
}
