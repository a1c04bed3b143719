/*
 * Byte queue contract that BytePipe implements: pending count, write gate, append, take.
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
