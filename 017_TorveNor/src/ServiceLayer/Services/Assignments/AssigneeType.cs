/*
 * Flags enum, so Account | Group = 3 marks both kinds.
 */
using System;

namespace TorveNor.ServiceLayer.Services.Assignments
{
    [Flags]
    public enum AssigneeType
    {
        Account = 0x00001,
        Group = 0x00002,
        Role = 0x00004,
        AssignmentFolderRights = 0x00008
    }
}
