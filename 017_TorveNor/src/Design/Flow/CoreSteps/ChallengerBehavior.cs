/*
 * Champion/challenger modes, with Description labels: A/B alone, output both champion and
 * challenger, or A/B with challenger output.
 */
using System.ComponentModel;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow.CoreSteps
{
    public enum ChallengerBehavior
    {
        [Description("A/B")]
        AB,

        [Description("Output Champion/Challenger")]
        OutputBoth,

        [Description("A/B, Output Challenger")]
        AB_OutputChallenger
    }
}
