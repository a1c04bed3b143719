/*
 * Settable Id, Type and Name strings describing a platform entity.
 */
using System;

namespace TorveNor.ServiceLayer
{
    public interface IPlatformEntityInfo
    {
        string Id { get; set; }
        string Type { get; set; }
        string Name { get; set; }
    }
}
