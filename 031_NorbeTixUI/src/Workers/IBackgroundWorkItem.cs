/*
 * Work item run against a background worker.
 */
namespace NorbeTix.UI.Workers
{
    public interface IBackgroundWorkItem
    {
        void Run(IBackgroundWorker worker);
    }
}
