using System;
using System.Threading;

namespace TorveNor.Utilities.Threading
{
    /// <summary>
    /// Holds an immutable object asychronously as a managed object.
    /// </summary>
    /// <typeparam name="T">Immutable value type.</typeparam>
    internal class ResettableImmutableHolder<T> : IAsyncResettable
        where T : class, IAsyncImmutable
    {
        /// <summary>
        /// The asynchronous local instance.
        /// </summary>
        private readonly AsyncLocal<T> local;

        /// <summary>
        /// The delegate to the initial value creator.
        /// </summary>
        private readonly Func<T> initial;

        /// <summary>
        /// Initializes a new instance of the <see cref="ResettableImmutableHolder{T}" /> class.
        /// </summary>
        /// <param name="local">The asynchronous local.</param>
        /// <param name="initial">The delegate for the initial value creator.</param>
        public ResettableImmutableHolder(AsyncLocal<T> local, Func<T> initial)
        {
            // The initial value is evaluated right away, so registering a holder sets its value in
            // the current execution context.
            this.local = local ?? throw new ArgumentNullException(nameof(local));
            this.initial = initial ?? throw new ArgumentNullException(nameof(initial));
            this.Reset();
        }

        /// <inheritdoc />
        public void Reset()
        {
            // The factory is called on every reset, giving each section a fresh instance instead
            // of one shared between flows.
            this.local.Value = this.initial.Invoke();
        }

        /// <inheritdoc />
        public void Clear()
        {
            // Clearing an immutable holder gives a fresh initial object, never null, so readers
            // can always dereference the value.
            this.Reset();
        }
    }
}
