/*
 * Contract for a byte pipe: available count, writability, reads and ranged writes.
 */
namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    public interface IPipe
    {
        int Available { get; }
        bool CanWrite { get; }

        byte[] Read(int count);
        void Write(byte[] buf, int start, int length);
    }
}
