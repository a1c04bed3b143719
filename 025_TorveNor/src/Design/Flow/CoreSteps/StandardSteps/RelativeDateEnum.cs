/*
 * Marks a relative date as lying in the past or the future, with Description text for display.
 * InPast is zero here, the reverse of ComputeDateType, so the two enums must not be cast into each
 * other.
 */
using System.ComponentModel;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.ServiceLayer;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    public enum RelativeDateEnum
    {
        [Description( "In Past" )]
        InPast,
        [Description( "In Future" )]
        InFuture
    }
}
