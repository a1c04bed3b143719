/*
 * Direction of a relative date, in the past or future, with Description text.
 */
using System.ComponentModel;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    public enum RelativeDateEnum
    {
        [Description("In Past")]
        InPast,
        
        [Description("In Future")]
        InFuture
    }
}
