/*
 * Worker that reports messages and errors with arguments.
 */
namespace NorbeTix.UI.Workers
{
    public interface IBackgroundWorker
    {
        void ShowMessage(string message, params object[] args);
        void ShowError(string message, params object[] args);
    }
}
