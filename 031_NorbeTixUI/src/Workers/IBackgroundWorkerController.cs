/*
 * Starts work from a worker action and reports completion or a crash through events.
 */
using System;
using System.Windows.Ink;

namespace NorbeTix.UI.Workers
{
    public interface IBackgroundWorkerController
    {
        void Start(Action<IBackgroundWorker> worker);
        event EventHandler Completed;

        event EventHandler<BackgroundWorkerCrashedArgs> Crashed;
    }
}
