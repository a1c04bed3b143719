using System;

namespace TorveNor
{
    /// <summary>
    /// Object that stores anything we need with that object. Touch value and variable being stored.
    /// </summary>
    /// <typeparam name="T">The type of whatever you are storing</typeparam>
    internal class StorageType<T>
    {
        /// <summary>
        /// Time of the last touch of Value, kept beside it in the same record.
        /// </summary>
        public DateTime LastTouched;
        public T Value;
    }
}
