/*
 * Exposes a read-only integer Ordinal that implementers supply.
 */
namespace TorveNor.ServiceLayer
{
    public interface IInializableOrder
    {
        int Ordinal { get; }
    }
}
