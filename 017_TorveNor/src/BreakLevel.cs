namespace TorveNor
{
    /// <summary>
    /// The value indicating if a break should occur whencheck is occuring on break points.
    /// </summary>
    public enum BreakLevel
    {
        /// <summary>
        /// The break point is set to warn the user that an error has occurred.
        /// </summary>
        Warning,
        /// <summary>
        /// The break point is set for unrecoverable errors and interupts the process.
        /// </summary>
        Fatal,
        /// <summary>
        /// No break should occur on this breakpoint, it should be ignored.
        /// </summary>
        Ignored
    }
}
