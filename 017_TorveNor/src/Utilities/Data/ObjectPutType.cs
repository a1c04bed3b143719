/*
 * Byte-sized put modes: Safe (0) or NoDuplicateCheck (1).
 */
namespace TorveNor.Utilities.Data
{
    public enum ObjectPutType : byte
    {
        Safe = 0,
        NoDuplicateCheck = 1,
    }
}
