/*
 * Contract for turning an object of a given Type into bytes and back again.
 */
using System;

namespace TorveNor.Utilities.Data
{
    public interface ICustomSerializer
    {
        byte[] Serialize(Type t, object o);
        object Deserialize(Type t, byte[] data);
    }
}
