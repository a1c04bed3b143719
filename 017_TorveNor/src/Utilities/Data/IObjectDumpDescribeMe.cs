namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// Defines an interface that allows classes to define how they want to be described using the ObjectDump
    /// </summary>
    public interface IObjectDumpDescribeMe
    {
        /// <summary>
        /// Instance method that returns <see cref="string"/> containing a description for this instance.
        /// See ObjectDumpDescriber for more details.
        /// </summary>
        /// <returns>Descriptor of this instance</returns>
        string DescribeObject();
    }
}
