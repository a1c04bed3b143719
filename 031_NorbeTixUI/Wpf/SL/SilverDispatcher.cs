// The client's SilverDispatcher, on WPF's Dispatcher: TorveNor's copy serves the server, which has no user interface thread
namespace TorveNor.SL
{
    using System;
    using System.Threading;
    using System.Windows;
    using System.Windows.Threading;

    /// <summary>
    /// Runs work on the user interface thread (Send, BeginInvoke) or off it (StartThread). The Safe forms log an
    /// exception instead of letting it end the thread.
    /// </summary>
    public static class SilverDispatcher
    {
        /// <summary>
        /// Receives every exception that RunSafe catches.
        /// </summary>
        private static readonly Log log = new Log(typeof(SilverDispatcher));

        private static Dispatcher UIDispatcher
        {
            // Null when no Application is running; Send and SafeInvoke then run the work on the
            // calling thread.
            get { return Application.Current != null ? Application.Current.Dispatcher : null; }
        }

        public static bool IsOnUIThread
        {
            // False when there is no Application.
            get { return UIDispatcher != null && UIDispatcher.CheckAccess(); }
        }

        public static void Send(Action action)
        {
            Dispatcher dispatcher = UIDispatcher;
            // Runs inline when already on the user interface thread or when there is none.
            // Otherwise Invoke blocks the caller until the action finishes, and the action's
            // exceptions reach the caller.
            if (dispatcher == null || dispatcher.CheckAccess())
                action();
            else
                dispatcher.Invoke(action);
        }

        public static void Send<T>(Action<T> action, T arg)
        {
            // The arguments are captured when Send is called, so the action sees these values even
            // if it runs on another thread.
            Send(() => action(arg));
        }

        public static void Send<T1, T2>(Action<T1, T2> action, T1 arg1, T2 arg2)
        {
            Send(() => action(arg1, arg2));
        }

        public static void Send<T1, T2, T3>(Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3)
        {
            Send(() => action(arg1, arg2, arg3));
        }

        public static void Send<T1, T2, T3, T4>(Action<T1, T2, T3, T4> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
        {
            Send(() => action(arg1, arg2, arg3, arg4));
        }

        public static void Send<T1, T2, T3, T4, T5>(Action<T1, T2, T3, T4, T5> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5)
        {
            Send(() => action(arg1, arg2, arg3, arg4, arg5));
        }

        public static void SafeSend(Action action)
        {
            // RunSafe runs inside the dispatched action, so an exception is logged on the user
            // interface thread and Send returns normally.
            Send(() => RunSafe(action));
        }

        public static void SafeSend<T>(Action<T> action, T arg)
        {
            SafeSend(() => action(arg));
        }

        public static void SafeSend<T1, T2>(Action<T1, T2> action, T1 arg1, T2 arg2)
        {
            SafeSend(() => action(arg1, arg2));
        }

        public static void SafeSend<T1, T2, T3>(Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3)
        {
            SafeSend(() => action(arg1, arg2, arg3));
        }

        /// <summary>Queues the action on the user interface thread without waiting for it.</summary>
        public static void SafeInvoke(Action action)
        {
            // Without a dispatcher, the action runs now on the caller's thread instead of being
            // queued.
            Dispatcher dispatcher = UIDispatcher;
            if (dispatcher == null)
                RunSafe(action);
            else
                dispatcher.BeginInvoke((Action)(() => RunSafe(action)));
        }

        /// <summary>Queues the action on the thread of the element's dispatcher.</summary>
        public static void BeginInvoke(DependencyObject element, Action action)
        {
            // Uses the element's own dispatcher, which may differ from the application's, and
            // catches nothing.
            element.Dispatcher.BeginInvoke(action);
        }

        public static void BeginInvoke<T>(DependencyObject element, Action<T> action, T arg)
        {
            element.Dispatcher.BeginInvoke(action, arg);
        }

        public static void StartThread(Action action)
        {
            // A background thread does not keep the process running at exit. An exception left
            // unhandled on it ends the process, which the safe forms prevent.
            Thread thread = new Thread(() => action());
            thread.IsBackground = true;
            thread.Start();
        }

        public static void StartThread<T>(Action<T> action, T arg)
        {
            StartThread(() => action(arg));
        }

        public static void StartThread<T1, T2>(Action<T1, T2> action, T1 arg1, T2 arg2)
        {
            StartThread(() => action(arg1, arg2));
        }

        public static void StartThread<T1, T2, T3>(Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3)
        {
            StartThread(() => action(arg1, arg2, arg3));
        }

        public static void StartThread<T1, T2, T3, T4>(Action<T1, T2, T3, T4> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
        {
            StartThread(() => action(arg1, arg2, arg3, arg4));
        }

        public static void StartSafeThread(Action action)
        {
            // Wraps the action in RunSafe, so a failure is logged and only ends this thread's
            // work.
            StartThread(() => RunSafe(action));
        }

        public static void StartSafeThread<T>(Action<T> action, T arg)
        {
            StartSafeThread(() => action(arg));
        }

        public static void StartSafeThread<T1, T2>(Action<T1, T2> action, T1 arg1, T2 arg2)
        {
            StartSafeThread(() => action(arg1, arg2));
        }

        public static void StartSafeThread<T1, T2, T3>(Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3)
        {
            StartSafeThread(() => action(arg1, arg2, arg3));
        }

        private static void RunSafe(Action action)
        {
            try
            {
                // Every exception type is caught and logged; the caller never sees it.
                action();
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }
    }
}
