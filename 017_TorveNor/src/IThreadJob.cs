/*
 * Runnable unit of work identified by a string Id.
 */
namespace TorveNor
{
    public interface IThreadJob
    {
        string Id { get; }
        void Run();
    }
}
