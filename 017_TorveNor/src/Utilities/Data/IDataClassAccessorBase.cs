using System;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// Represents a type member that allows for access of member variables/properties when type isn't known at compile time.  (This should be a generic interface soon.)
    /// </summary>
    public interface IDataClassAccessorBase
    {
        /// <summary>
        /// Attempts to set a value on a target object.
        /// </summary>
        /// <param name="name">member name</param>
        /// <param name="value">object to set to member.</param>
        /// <param name="target">object to set the value on.</param>
        /// <param name="throwExceptionOnNotFound">bool determinging if exception should be thows if member name is not found</param>
        bool SetGenericValue(string name, object target, object value, bool throwExceptionOnNotFound = true, bool useReflectionAsBackup = true);
        /// <summary>
        /// Attempts to get a value from a target object.
        /// </summary>
        /// <param name="name">member name</param>
        /// <param name="target">object to get member value from</param>
        /// <param name="value">out of obtained member value</param>
        /// <param name="throwExceptionOnNotFound">bool determinging if exception should be thows if member name is not found</param>
        bool GetGenericValue(string name, object target, out object value, bool throwExceptionOnNotFound = true, bool useReflectionAsBackup = true);
        /// <summary>
        /// The target (given) type for this accessor class.
        /// </summary>
        Type TargetType { get; }
    }
}
