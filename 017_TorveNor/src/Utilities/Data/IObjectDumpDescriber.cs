namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// Defines a service that describes "third-party" objects.
    /// </summary>
    public interface IObjectDumpDescriber
    {
        /// <summary>
        /// Gets the description of the specified instance.
        /// </summary>
        /// <param name="o">Instance to describe</param>
        /// <returns>Descriptor of that instance.</returns>
        /// <remarks><p>
        /// A describer will generally know how to describe a specific type of instance. A describer that implements this
        /// interface knows how that specific type of instance should be described.
        /// </p>
        /// <p>
        /// ObjectDump will use one or more implementors of this interface with a certain priority in order to describe
        /// instances.</p></remarks>
        string DescribeObject(object o);
    }
}
