/*
 * Wraps a typed conversion function so it can be called with an untyped value, runs it on the
 * sender or UI thread, and returns the converted value. Storage holds the input, the function and
 * the result, so the UI-thread delegate can write the result where Execute reads it once Send
 * returns.
 */
using System;
using System.Linq;
using System.Windows;

namespace TorveNor.Utilities.Messaging
{
    sealed class FunctionWrapper<TInput, TOutput>
        : WrapperBase, IFunctionWrapper
    {
        private Func<TInput, TOutput> func;

        public FunctionWrapper(Func<TInput, TOutput> func, MessageThreadOption threadOption)
            : base(threadOption)
        {
            this.func = func;
        }

        public object Execute(object value)
        {
            if (value == null)
                throw new ArgumentNullException("value");
            if (!typeof(TInput).IsAssignableFrom(value.GetType()))
                throw new ArgumentException("Invalid argument type.", "value");

            // Only SenderThread and UIThread produce a value. BackgroundThread always throws
            // NotSupportedException, and any other option throws InvalidOperationException.
            if (MessageThreadOption.SenderThread == ThreadOption)
            {
                return func((TInput)value);
            }
            else if (MessageThreadOption.UIThread == ThreadOption)
            {
                // Third starts at default(TOutput) and still holds that value if the delegate has
                // not set it by the time Send returns.
                var storage = new Storage<TInput, Func<TInput, TOutput>, TOutput>((TInput)value, func, default(TOutput));
                SyncUtility.Send<Storage<TInput, Func<TInput, TOutput>, TOutput>>(s => s.Third = s.Second(s.First), storage);
                return storage.Third;
            }
            else if (MessageThreadOption.BackgroundThread == ThreadOption)
                throw new NotSupportedException();
            else
                throw new InvalidOperationException();
        }

    }

    /// <summary>
    /// Mutable holder with three slots and no behaviour of its own.
    /// </summary>
    sealed class Storage<TFirst, TSecond, TThird>
    {
        public TFirst First { get; set; }

        public TSecond Second { get; set; }

        public TThird Third { get; set; }

        public Storage(TFirst first, TSecond second, TThird third)
        {
            First = first;
            Second = second;
            Third = third;
        }
    }
}
