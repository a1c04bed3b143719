/*
 * A serializer that says which types it handles, then writes and reads those types as byte arrays.
 */
using System;

namespace TorveNor.Utilities.ConfigurationStorage
{
    public interface IWritableSerialzer
    {
        bool HandlesType(Type t);
        byte[] Write(object o);
        object Deseralize(Type t, byte[] data);
    }
}
