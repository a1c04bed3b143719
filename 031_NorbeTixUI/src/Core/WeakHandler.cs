using System;
using System.Threading;

namespace NorbeTix.UI.Core
{
    /// <summary>
    /// This class uses a generic type to eliminate the overhead of delegate reflection during an event or callback.
    /// The WeakHandler class can be implicitly converted to the underlying type using <c>operator T(WeakHandler handler)</c> 
    /// or <c>CType(weakHandler, T)</c> which allows the jump directly to the underlying delegate.
    /// </summary>
    /// <typeparam name="T">The underlying delegate type being used.</typeparam>
    public abstract class WeakHandler<T>
        where T : class
    {
        private T implicitHandler;
        private T handler;

        /// <summary>
        /// Creates the handler.
        /// </summary>
        protected abstract T CreateHandler( WeakReference weakReference );

        /// <summary>
        /// Constructor for the handler wrapping the underling delegate.
        /// </summary>
        protected WeakHandler( T handler )
        {
            if ( handler == null ) throw new ArgumentNullException( "handler" );
            // The generic constraint only requires a reference type, so the delegate requirement
            // is checked at run time.
            if ( !( handler is Delegate ) )
            {
                throw new InvalidOperationException();
            }

            this.handler = handler;
        }

        /// <summary>
        /// Accesses the corresponding delegate.
        /// The jump through the WeakHandler can be eliminated
        /// in Visual Basic using CType(weakHandler, underlyingType)
        /// or as in C# using operator underlyingType(weakHandler).
        /// </summary>
        public T Handler
        {
            get
            {
                // The wrapper is built lazily on first access. After that the strong reference to
                // the original delegate is dropped, so the caller must keep its own reference or
                // the wrapper turns into a no-op.
                if ( implicitHandler == null )
                {
                    T tmpHandler = CreateHandler( new WeakReference( handler ) );
                    // The barrier makes sure the wrapper is fully built before another thread can
                    // see it through implicitHandler.
                    Thread.MemoryBarrier();
                    implicitHandler = tmpHandler;
                    handler = null;
                }
                return implicitHandler;
            }
        }

        /// <summary>
        /// Implicit cast operator for the WeakDelegateHandler.
        /// </summary>
        public static implicit operator T( WeakHandler<T> weakHandler )
        {
            // A null wrapper converts to a null delegate instead of throwing.
            if ( weakHandler == null ) return null;
            return weakHandler.Handler;
        }
    }
}
