/*
 * Exposes identifiers of a leased job: item type and id, lease id, process name.
 */
using System;

namespace TorveNor
{
    public interface ILeasedThreadJob
    {
        Type ItemType { get; }
        string ItemId { get; }
        string UniqueLeaseId { get; }
        string ProcessName { get; }
    }
}
