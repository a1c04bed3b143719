using System;

namespace TorveNor.Utilities
{
    /// <summary>
    /// Available target framework names..
    /// </summary>
    [Serializable]
    public enum TargetFramework
    {
        /// <summary>
        /// .Net Framework
        /// </summary>
        DotNetFramework,
        /// <summary>
        /// Silverlight
        /// </summary>
        SilverLightFramework
    }
}
