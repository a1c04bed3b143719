namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// Represents a type member that allows for access of member variables/properties when type isn't known at compile time.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface IDataClassAccessor<T> : IDataClassAccessorBase
    {
        /// <summary>
        /// Sets a member value on a member.
        /// </summary>
        /// <param name="name">member name</param>
        /// <param name="target">type member instance</param>
        /// <param name="value">value to set</param>
        /// <param name="throwExceptionOnNotFound">bool determinging if exception should be thows if member name is not found</param>
        /// <returns></returns>
        bool SetValue(string name, T target, object value, bool throwExceptionOnNotFound = true, bool useReflectionAsBackup = true);
        /// <summary>
        /// Gets a member value on a member.
        /// </summary>
        /// <param name="name">member name</param>
        /// <param name="target">type member instance</param>
        /// <param name="value">value to set</param>
        /// <param name="throwExceptionOnNotFound">bool determinging if exception should be thows if member name is not found</param>
        /// <returns></returns>
        bool GetValue(string name, T target, out object value, bool throwExceptionOnNotFound = true, bool useReflectionAsBackup = true);
    }
}
