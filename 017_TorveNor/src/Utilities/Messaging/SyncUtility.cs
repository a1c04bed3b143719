/*
 * Runs an action with its parameter either directly on the caller's thread or on a new background
 * thread that does not keep the process alive.
 */
using System;
using System.Threading;

namespace TorveNor.Utilities.Messaging
{
    internal static class SyncUtility
    {
        internal static void Send<T>(Action<T> action, T param)
        {
            action(param);
        }

        internal static void StartThread<T>(Action<T> action, T param)
        {
            new Thread(p => action(param)) { IsBackground = true }.Start(param);
        }
    }
}
