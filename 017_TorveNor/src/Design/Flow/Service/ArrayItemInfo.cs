/*
 * Holds one integer Index for an array item, settable only within the assembly.
 */
using System;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow.Service
{
    internal sealed class ArrayItemInfo
    {
        internal int Index { get; set; }
    }
}
