/*
 * Wraps a typed callback and an optional filter so that an untyped message can be delivered on the
 * thread its ThreadOption selects. The filter runs just before the callback, on that same thread.
 */
using System;
using System.Windows;

namespace TorveNor.Utilities.Messaging
{
    sealed class ActionWrapper<T> : WrapperBase, IActionWrapper
    {
        private Action<T> action;
        private Predicate<T> filter;

        public ActionWrapper(Action<T> action, Predicate<T> filter, MessageThreadOption threadOption)
            : base(threadOption)
        {
            this.action = action;
            this.filter = filter;
        }

        public void Execute(object args)
        {
            if (args == null)
                throw new ArgumentNullException("args");
            // Instances of types derived from T also pass this check.
            if (!typeof(T).IsAssignableFrom(args.GetType()))
                throw new ArgumentException("Invalid argument type.", "args");

            // Any ThreadOption other than the three handled here throws InvalidOperationException.
            if (MessageThreadOption.BackgroundThread == ThreadOption)
            {
                SyncUtility.StartThread<T>(ExecuteInternal, (T)args);
            }
            else if (MessageThreadOption.SenderThread == ThreadOption)
            {
                ExecuteInternal((T)args);
            }
            else if (MessageThreadOption.UIThread == ThreadOption)
            {
                SyncUtility.Send<T>(ExecuteInternal, (T)args);
            }
            else
                throw new InvalidOperationException();
        }

        private void ExecuteInternal(T arg)
        {
            // A null filter lets every message through to the callback.
            if (filter != null && !filter(arg))
                return;

            action(arg);
        }
    }

}
