/*
 * Defines folder permissions as single-bit values in a flags enum, so a user's rights on a folder
 * combine with bitwise OR and are tested with AND. For example, CanView | CanEdit is 12. The
 * composite members All and AllButAdmin are built from those bits, and every member is marked for
 * data contract serialization.
 */
using System;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Folder
{
    [DataContract]
    [Flags]
    public enum FolderPermission
    {
        /// <summary>
        /// None is zero and holds no bits, so a test like (p &amp; None) != 0 is always false.
        /// Compare with equality instead.
        /// </summary>
        [EnumMember]
        None = 0,
        [EnumMember]
        CanUse = 1,
        [EnumMember]
        CanOpen = 2,
        [EnumMember]
        CanView = 4,
        [EnumMember]
        CanEdit = 8,
        [EnumMember]
        CanAdd = 16,
        [EnumMember]
        CanDelete = 32,
        [EnumMember]
        CanAdministrate = 64,
        [EnumMember]
        CanSeeHidden = 128,
        [EnumMember]
        CanSeeArchived = 256,
        [EnumMember]
        CanViewBrowsePage = 512,
        /// <summary>
        /// The twenty custom bits double from 1024 (bit 10) up to 536870912 (bit 29). Each must
        /// stay a distinct power of two or flags would overlap.
        /// </summary>
        [EnumMember]
        CustomPermission1 = 1024,
        [EnumMember]
        CustomPermission2 = 2048,
        [EnumMember]
        CustomPermission3 = 4096,
        [EnumMember]
        CustomPermission4 = 8192,
        [EnumMember]
        CustomPermission5 = 16384,
        [EnumMember]
        CustomPermission6 = 32768,
        [EnumMember]
        CustomPermission7 = 65536,
        [EnumMember]
        CustomPermission8 = 131072,
        [EnumMember]
        CustomPermission9 = 262144,
        [EnumMember]
        CustomPermission10 = 524288,
        [EnumMember]
        CustomPermission11 = 1048576,
        [EnumMember]
        CustomPermission12 = 2097152,
        [EnumMember]
        CustomPermission13 = 4194304,
        [EnumMember]
        CustomPermission14 = 8388608,
        [EnumMember]
        CustomPermission15 = 16777216,
        [EnumMember]
        CustomPermission16 = 33554432,
        [EnumMember]
        CustomPermission17 = 67108864,
        [EnumMember]
        CustomPermission18 = 134217728,
        [EnumMember]
        CustomPermission19 = 268435456,
        [EnumMember]
        CustomPermission20 = 536870912,
        /// <summary>
        /// Allows creating modules in the folder; it is not part of All.
        /// </summary>
        [EnumMember]
        AllowCreateModules = 1073741824,
        /// <summary>
        /// All sets bits 0 through 29, giving 1073741823. AllowCreateModules (bit 30) is excluded,
        /// so holding All does not grant it. An enum constant may refer to AllButAdmin before its
        /// declaration.
        /// </summary>
        [EnumMember]
        All = CanUse | CanOpen | CanView | CanEdit | CanAdd | CanDelete | CanAdministrate |
        CanSeeHidden | CanSeeArchived | CanViewBrowsePage | CustomPermission1 | CustomPermission2 | CustomPermission3 |
        CustomPermission4 | CustomPermission5 | CustomPermission6 | CustomPermission7 | CustomPermission8 |
        CustomPermission9 | CustomPermission10 | CustomPermission11 | CustomPermission12 | CustomPermission13 |
        CustomPermission14 | CustomPermission15 | CustomPermission16 | CustomPermission17 | CustomPermission18 |
        CustomPermission19 | CustomPermission20 | AllButAdmin,
        /// <summary>
        /// AllButAdmin drops CanAdministrate, CanSeeHidden and CanSeeArchived (64 + 128 + 256 =
        /// 448) from bits 0 to 29, giving 1073741375.
        /// </summary>
        [EnumMember]
        AllButAdmin = CanUse | CanOpen | CanView | CanEdit | CanAdd | CanDelete |
        CanViewBrowsePage| CustomPermission1 | CustomPermission2 | CustomPermission3 |
        CustomPermission4 | CustomPermission5 | CustomPermission6 | CustomPermission7 | CustomPermission8 |
        CustomPermission9 | CustomPermission10 | CustomPermission11 | CustomPermission12 | CustomPermission13 |
        CustomPermission14 | CustomPermission15 | CustomPermission16 | CustomPermission17 | CustomPermission18 |
        CustomPermission19 | CustomPermission20
    }
}
