/*
 * Selects merge scope: either including sub flows or covering this flow only, as the Description
 * text of each member states.
 */
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.CoreSteps
{
    public enum MergeType
    {
        [System.ComponentModel.Description("Include Sub Flows")]
        Global,
        [System.ComponentModel.Description("This Flow Only")]
        ForThisFlow
    }
}
