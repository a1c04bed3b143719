using System.ComponentModel;

namespace TorveNor.Design.Flow.Mapping.InputImpl;

/// <summary>
/// Determines whether the date is computed by adding or subtracting.  Addition is in the future, subtraction is in the past.
/// </summary>
public enum ComputeDateType
{
    /// <summary>
    /// InFuture adds the amount and InPast subtracts it.
    /// </summary>
    [Description("In Future")]
    InFuture,
    [Description("In Past")]
    InPast
}
