#region Using Directives

using System;

#endregion

namespace TorveNor.Utilities.ConfigurationStorage
{
    /// <summary>
    /// A default serializer that can serialize any type available to the serializer.
    /// </summary>
    public interface IWritableSerialzer
    {
        /// <summary>
        /// Callers check HandlesType before Write or Deseralize; the same type must be passed back
        /// to read what was written.
        /// </summary>
        bool HandlesType(Type t);
        byte[] Write(object o);
        object Deseralize(Type t, byte[] data);
    }
}
