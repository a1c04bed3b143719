/*
 * Work item that pairs a work action with a completion handler.
 */
using System.ComponentModel;
using System;

namespace NorbeTix.UI.Workers
{
    public interface IWorkItem
    {
        Action DoWork { get; }
        Action<RunWorkerCompletedEventArgs> OnCompleted { get; }
    }
}
