/*
 * Merge scope: include sub flows, or this flow only.
 */
using System.ComponentModel;

namespace TorveNor.Design.Flow.CoreSteps
{
    public enum MergeType
    {
        [Description("Include Sub Flows")]
        Global,
        [Description("This Flow Only")]
        ForThisFlow
    }
}
