using System;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// Flags exist for when (going into the future) we can generate the proper member accessor for the needed result vs falling back to slower types.
    /// </summary>
    [Flags]
    public enum DataCacheKey
    {
        /// <summary>
        /// Bit flags that can be combined, for example IsArray | IsReadonly = 3.
        /// </summary>
        Default = 0,
        IsArray = 0x1,
        IsReadonly = 0x2,
        IsForDesigner = 0x4,
    }
}
