namespace TorveNor.Utilities
{
    /// <summary>
    /// Defines where the Profile call was called relative to the Start/End section.
    /// None is context specific and can be ignored.
    /// </summary>
    public enum ProfileWriterType
    {
        /// <summary>
        /// Profile output at the begining of block
        /// </summary>
        Begin,
        /// <summary>
        /// profile output at the end of block
        /// </summary>
        End,        
        /// <summary>
        /// it will not format out out
        /// </summary>
        None        
    }
}
