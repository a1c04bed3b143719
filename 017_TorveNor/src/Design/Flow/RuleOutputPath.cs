namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Enumerates the main paths that a rule can produce
    /// </summary>
    public enum RuleOutputPath
    {
        /// <summary>
        /// Values act as bit positions in RuleOutputVisibility, so reordering or inserting here
        /// changes those flags.
        /// </summary>
        True,
        False,
        MissingData,
    }
}
