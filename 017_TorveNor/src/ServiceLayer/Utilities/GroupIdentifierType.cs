/*
 * Tells whether a group is identified by its name or by its ID.
 */
using System;

namespace TorveNor.ServiceLayer.Utilities
{
    [Serializable]
    public enum GroupIdentifierType
    {
        GroupName,
        GroupID
    }
}
