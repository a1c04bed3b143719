using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TorveNor.Utilities.Threading
{
    /// <summary>
    /// Centralized way to register objects for asynchonous resetting.
    /// </summary>
    public static class AsyncLocalManager
    {
        /// <summary>
        /// The registry.
        /// </summary>
        private static readonly List<IAsyncResettable> Registry = new List<IAsyncResettable>();

        /// <summary>
        /// Lock for critical regions.
        /// </summary>
        private static readonly object RegistryLock = new object();

        /// <summary>
        /// Registers a new asynchronous value holder.
        /// </summary>
        /// <typeparam name="T">The stored value type.</typeparam>
        /// <param name="initial">The value to reset to.</param>
        /// <param name="changeHandler">Optional change handler.</param>
        /// <returns>A handle to the holder.</returns>
        public static AsyncLocal<T> RegisterValue<T>(T initial, Action<AsyncLocalValueChangedArgs<T>> changeHandler = null) where T : struct
        {
            // The change handler is given to the AsyncLocal itself, so it also fires when a value
            // flows into or out of an execution context, not only on explicit sets.
            var local = new AsyncLocal<T>(changeHandler);
            RegisterResettable(new ResettableValueHolder<T>(local, initial));
            return local;
        }

        /// <summary>
        /// Registers a new asynchronous immutable managed object holder.
        /// </summary>
        /// <typeparam name="T">The stored object type.</typeparam>
        /// <param name="initial">The function to create a new value from.</param>
        /// <param name="changeHandler">Optional change handler.</param>
        /// <returns>A handle to the holder.</returns>
        public static AsyncLocal<T> RegisterImmutable<T>(Func<T> initial, Action<AsyncLocalValueChangedArgs<T>> changeHandler = null) where T : class, IAsyncImmutable
        {
            var local = new AsyncLocal<T>(changeHandler);
            RegisterResettable(new ResettableImmutableHolder<T>(local, initial));
            return local;
        }

        /// <summary>
        /// Registers an asynchronous resettable.
        /// </summary>
        /// <typeparam name="T">Resettable type.</typeparam>
        /// <param name="resettable">The resettable.</param>
        /// <returns>The given resettable.</returns>
        public static T RegisterResettable<T>(T resettable) where T : IAsyncResettable
        {
            // Registration can happen from any thread while Reset or Clear is iterating; the
            // shared lock keeps the list from being modified during enumeration.
            lock (RegistryLock)
            {
                Registry.Add(resettable);
            }

            return resettable;
        }

        /// <summary>
        /// Reset all registered objects.
        /// </summary>
        public static void Reset()
        {
            // Each item is reset while the lock is held, so an item that registers another
            // resettable from its Reset on a different thread will wait until the loop ends.
            lock (RegistryLock)
            {
                foreach (var item in Registry)
                {
                    item.Reset();
                }
            }
        }

        /// <summary>
        /// Clears all registered objects.
        /// </summary>
        public static void Clear()
        {
            lock (RegistryLock)
            {
                // Clear on a holder may dispose or zero its value rather than restore the initial
                // one; see each implementation.
                foreach (var item in Registry)
                {
                    item.Clear();
                }
            }
        }

        /// <summary>
        /// Sets up middleware for the async local management on a lower level.
        /// </summary>
        /// <param name="app">The application.</param>
        /// <returns>The application builder.</returns>
        internal static IApplicationBuilder UseAsyncLocalManager(this IApplicationBuilder app)
        {
            // Every request runs inside a managed section, so registered values start at their
            // initial state and are cleared when the section ends.
            app.UseMiddleware<AsyncLocalManagerMiddleware>();
            return app;
        }

        /// <summary>
        /// Enters a managed section. Automatically clears registered objects when the section is disposed.
        /// </summary>
        /// <remarks>Clears any previously set value as well.</remarks>
        public static IDisposable EnterManagedSection()
        {
            return new AsyncLocalManagerSection();
        }

        /// <summary>
        /// The resetter middleware.
        /// </summary>
        internal sealed class AsyncLocalManagerMiddleware
        {
            /// <summary>
            /// The delgate to the next.
            /// </summary>
            private readonly RequestDelegate next;

            /// <summary>
            /// Initializes a new instance of the <see cref="AsyncLocalManagerMiddleware" /> class.
            /// </summary>
            /// <param name="next">The next middleware to execute.</param>
            public AsyncLocalManagerMiddleware(RequestDelegate next)
            {
                this.next = next;
            }

            /// <summary>
            /// Asynchronous invocation.
            /// </summary>
            /// <param name="context">The context.</param>
            /// <returns>A task representing the eecution.</returns>
            public async Task Invoke(HttpContext context)
            {
                // The section is disposed once the task of the next delegate has completed; the
                // Clear then runs in the execution context of this call.
                using (EnterManagedSection())
                {
                    await this.next(context);
                }
            }
        }

        /// <summary>
        /// Manages a section and automatically clears all registered items when the section has finished.
        /// </summary>
        private sealed class AsyncLocalManagerSection : IDisposable
        {
            /// <summary>
            /// Whether this is already disposed.
            /// </summary>
            private bool disposed = false;

            /// <summary>
            /// Initializes a new instance of the <see cref="AsyncLocalManagerSection"/> class
            /// </summary>
            public AsyncLocalManagerSection()
            {
                // Resetting on entry discards any values that flowed in from the caller's
                // execution context.
                AsyncLocalManager.Reset();
            }

            /// <summary>
            /// Finalizes an instance of the <see cref="AsyncLocalManagerSection"/> class.
            /// </summary>
            ~AsyncLocalManagerSection()
            {
                // From the finalizer, Clear runs on the finalizer thread, whose async-local values
                // are separate from those of the section's owner.
                this.Dispose(false);
            }

            /// <inheritdoc />
            public void Dispose()
            {
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// The dispose pattern.
            /// </summary>
            /// <param name="isDisposing">Whether the first call is <see cref="Dispose()"/>.</param>
            private void Dispose(bool isDisposing)
            {
                // Dispose can be reached from both the explicit call and the finalizer; the flag
                // keeps Clear from running twice.
                if (this.disposed)
                {
                    return;
                }

                // note: don't dispose managed objects, this object doesn't own them.
                this.disposed = true;
                AsyncLocalManager.Clear();
            }
        }
    }
}
