/*
 * Uniqueness modes: none, number, always-appended number, or date and time.
 */
using System;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    public enum MakeUniqueType
    {
        No,
        Number,
        NumberAlwaysAppend,
        DateTime,
    }
}
