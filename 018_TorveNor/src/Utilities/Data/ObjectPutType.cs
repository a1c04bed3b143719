/*
 * Byte-backed enum with two members: Safe is 0 and NoDuplicateCheck is 1.
 */
namespace TorveNor.Utilities.Data
{
    public enum ObjectPutType : byte
    {
        Safe,
        NoDuplicateCheck
    }
}
