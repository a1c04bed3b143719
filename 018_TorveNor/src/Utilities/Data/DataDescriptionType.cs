/*
 * Flags enum whose two bits can be combined, so Read | Write equals 3.
 */
using System;

namespace TorveNor.Utilities.Data
{
    [Flags]
    public enum DataDescriptionType
    {
        Read = 0x00000001, Write = 0x00000002
    }
}
