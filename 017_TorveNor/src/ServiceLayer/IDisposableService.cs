/*
 * A service with its own Dispose; it is not IDisposable, so a using statement cannot call it.
 */
namespace TorveNor.ServiceLayer
{
    public interface IDisposableService
    {
        void Dispose();
    }
}
