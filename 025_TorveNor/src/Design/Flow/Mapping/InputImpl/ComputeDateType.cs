/*
 * Sets the past or future direction for computing dates. InFuture is zero here, the reverse of
 * RelativeDateEnum.
 */
using System.ComponentModel;
using TorveNor.Utilities.Data;


namespace TorveNor.Design.Flow.Mapping.InputImpl
{
    public enum ComputeDateType
    {
        [Description("In Future")]
        InFuture,
        [Description("In Past")]
        InPast
    }
}
