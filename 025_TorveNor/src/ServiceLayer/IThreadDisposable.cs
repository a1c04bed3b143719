/*
 * Declares a Dispose method without deriving from System.IDisposable.
 */
namespace TorveNor.ServiceLayer
{
    public interface IThreadDisposable
    {
        void Dispose();
    }
}
