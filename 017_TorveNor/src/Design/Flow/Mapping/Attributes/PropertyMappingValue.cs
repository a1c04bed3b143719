using System.Collections.Generic;

namespace TorveNor.Design.Flow.Mapping.Attributes;

/// <summary>
/// Input and Output mapping items can implement this IEnumerable to indicate 
/// its unmapped state
/// </summary>
public enum PropertyMappingValue
{
    /// <summary>
    /// Mapped is the first member, so it is the default value of this enum.
    /// </summary>
    Mapped,
    NotMapped
}
