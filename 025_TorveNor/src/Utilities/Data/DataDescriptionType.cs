namespace TorveNor.Utilities.Data
{
	using System;

    /// <summary>
    /// Controls how object dependencies are determined
    /// </summary>
    [Flags]
    public enum DataDescriptionType
    {
        /// <summary>
        /// Values are single bits so Read and Write can be combined; Read | Write is 3.
        /// </summary>
        Read = 0x01,
        Write = 0x02,
    }
}
