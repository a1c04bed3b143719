/*
 * Page range modes with Description text: a range, a single page, or to the end.
 */
using System;
using System.ComponentModel;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    public enum PageRangeType
    {
        [Description("Range of Pages")]
        Range,
        [Description("Single Page")]
        Single,
        [Description("To End")]
        ToEnd,
    }
}
