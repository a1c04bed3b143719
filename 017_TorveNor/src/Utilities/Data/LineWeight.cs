namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// Indicates the weight of the lines
    /// </summary>
    public enum LineWeight
    {
        /// <summary>
        /// Weights are listed from lightest to heaviest.
        /// </summary>
        Light,
        Medium,
        Heavy
    }
}
