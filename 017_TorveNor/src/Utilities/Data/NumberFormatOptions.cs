using System.ComponentModel;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// Represents the different options for number formatting in the UI decimals
    /// </summary>
    public enum NumberFormatOptions
    {
        /// <summary>
        /// The default portal settings
        /// </summary>
        [Description("Portal Settings")]
        Default,
        /// <summary>
        /// Custom value
        /// </summary>
        [Description("Custom")]
        Custom,
        /// <summary>
        /// None - not limit of the number of decimals showns
        /// </summary>
        [Description("None")]
        None
    }
}
