using System.ComponentModel;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// Basic number formats
    /// </summary>
    public enum NumberFormat
    {
        /// <summary>
        /// General number format
        /// </summary>
        General,
        /// <summary>
        /// Basic number format
        /// </summary>
        Number,
        /// <summary>
        /// Fixed point format
        /// </summary>
        [Description("Fixed-point")]
        FixedPoint,
        /// <summary>
        /// Currency format
        /// </summary>
        Currency,
        /// <summary>
        /// Percent format
        /// </summary>
        Percent,
        /// <summary>
        /// Indicates anything other than common number format
        /// </summary>
        Other
    }
}
