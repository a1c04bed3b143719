/*
 * Runs an action in the background, returning a WaitHandle and taking a completion callback that
 * receives RunWorkerCompletedEventArgs; IThreadPoolProvider exposes one pool.
 */
using System;
using System.Threading;
using System.ComponentModel;

namespace TorveNor.SL
{
    public interface IThreadPool
    {
        WaitHandle RunAsync(Action action, Action<RunWorkerCompletedEventArgs> completed);
        bool IsIdle { get; }
        void Stop();
    }

    public interface IThreadPoolProvider
    {
        IThreadPool ThreadPool { get; }
    }
}
