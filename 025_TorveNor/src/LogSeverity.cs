/*
 * Flag levels are powers of two so they combine; All is 1+2+4+8+16 = 31, every level set.
 */
using System;

namespace TorveNor
{
    [Flags]
    public enum LogSeverity
    {
        None = 0,
        Debug = 1,
        Info = 2,
        Warn = 4,
        Error = 8,
        Fatal = 16,
        All = 31
    }
}
