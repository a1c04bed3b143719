/*
 * Flags for read and write. Both can be set together, which gives 0x3.
 */
using System;

namespace TorveNor.Utilities.Data
{
    [Flags]
    public enum DataDescriptionType
    {
        Read = 0x1,
        Write = 0x2,
    }
}
