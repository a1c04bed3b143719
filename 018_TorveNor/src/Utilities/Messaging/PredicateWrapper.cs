/*
 * Wraps a typed filter predicate so it can be called with an untyped value, evaluates it on the
 * sender or UI thread, and returns its verdict.
 */
using System;
using System.Linq;
using System.Windows;

namespace TorveNor.Utilities.Messaging
{
    sealed class PredicateWrapper<T>
        : WrapperBase, IPredicateWrapper
    {
        private Predicate<T> predicate;

        public PredicateWrapper(Predicate<T> predicate, MessageThreadOption threadOption)
            : base(threadOption)
        {
            this.predicate = predicate;
        }

        public bool Execute(object args)
        {
            if (args == null)
                throw new ArgumentNullException("args");
            // Instances of types derived from T are accepted.
            if (!typeof(T).IsAssignableFrom(args.GetType()))
                throw new ArgumentException("Invalid argument type.", "args");

            // Only the sender and UI threads are supported; BackgroundThread always throws.
            if (MessageThreadOption.SenderThread == ThreadOption)
            {
                return predicate((T)args);
            }
            else if (MessageThreadOption.UIThread == ThreadOption)
            {
                // The result slot starts at true, so true is returned if the delegate has not set
                // it by the time Send returns.
                var storage = new Storage<T, Predicate<T>, bool>((T)args, predicate, true);
                SyncUtility.Send<Storage<T, Predicate<T>, bool>>(s => s.Third = s.Second(s.First), storage);
                return storage.Third;
            }
            else if (MessageThreadOption.BackgroundThread == ThreadOption)
                throw new NotSupportedException();
            else
                throw new InvalidOperationException();
        }
    }
}
