/*
 * Runs a typed predicate against an untyped argument. It checks the argument's type first, then
 * picks how to call the predicate from the thread option set in WrapperBase.
 */
using System;

namespace TorveNor.Utilities.Messaging
{
    /// <summary>
    /// Represents a class that wraps a predicate within a message.
    /// </summary>
    /// <typeparam name="T">The data type of predicate arguments.</typeparam>
    internal sealed class PredicateWrapper<T> : WrapperBase, IPredicateWrapper
    {
        #region Initializations

        private Predicate<T> predicate;

        public PredicateWrapper(Predicate<T> predicate, MessageThreadOption threadOption)
            : base(threadOption)
        {
            this.predicate = predicate;
        }

        #endregion   
     
        public bool Execute(object args)
        {
            if (args == null) throw new ArgumentNullException("args");
            // IsAssignableFrom also accepts subtypes and implementers of T, so with T as object
            // any non-null argument passes.
            if (!typeof(T).IsAssignableFrom(args.GetType())) throw new ArgumentException("Invalid argument type.", "args");

            switch (ThreadOption)
            {
                case MessageThreadOption.SenderThread:
                    {
                        return predicate((T)args);
                    }
                case MessageThreadOption.UIThread:
                    {
                        // Storage carries the argument, the predicate and a result slot seeded
                        // with true. The action writes the predicate's result into that slot, and
                        // it is read back after SyncUtility.Send returns, which works because Send
                        // runs the action at once on the calling thread.
                        Storage<T, Predicate<T>, bool> storage = new Storage<T, Predicate<T>, bool>((T)args, predicate, true);
                        SyncUtility.Send(new Action<Storage<T, Predicate<T>, bool>>((s) =>
                            {
                                s.Third = s.Second(s.First);                                
                            }), storage);
                        return storage.Third;
                    }
                case MessageThreadOption.BackgroundThread:
                    {
                        throw new NotSupportedException();
                    }
                default:
                    throw new InvalidOperationException();                
            }
        }
    }
}
