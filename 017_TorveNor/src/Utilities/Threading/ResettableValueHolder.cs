using System;
using System.Threading;

namespace TorveNor.Utilities.Threading
{
    /// <summary>
    /// Holds a value asychronously as a managed object.
    /// </summary>
    /// <typeparam name="T">The value type.</typeparam>
    internal class ResettableValueHolder<T> : IAsyncResettable
        where T : struct
    {
        /// <summary>
        /// The asynchronous local instance.
        /// </summary>
        private readonly AsyncLocal<T> local;

        /// <summary>
        /// The initial value.
        /// </summary>
        private readonly T initial;

        /// <summary>
        /// Initializes a new instance of the <see cref="ResettableValueHolder{T}" /> class.
        /// </summary>
        /// <param name="local">The asynchronous local.</param>
        /// <param name="initial">The initial value.</param>
        public ResettableValueHolder(AsyncLocal<T> local, T initial)
        {
            this.local = local ?? throw new ArgumentNullException(nameof(local));
            this.initial = initial;
            this.Reset();
        }

        /// <inheritdoc />
        public void Reset()
        {
            // Unlike Reset, Clear sets the value to default(T), so after a section ends the value
            // is zero or false rather than the registered initial value.
            this.local.Value = this.initial;
        }

        /// <inheritdoc />
        public void Clear()
        {
            this.local.Value = default;
        }
    }
}
