using System;

namespace NorbeTix.UI.Core
{
    /// <summary>
    /// Provides a lightweight weak method with no parameters that is implmented using a generic type.
    /// </summary>
    public sealed class WeakActionHandler : WeakHandler<Action>
    {
        /// <summary>
        /// Creates the weak reference to provide the delegate wrapper.
        /// </summary>
        public WeakActionHandler( Action handler )
            : base( handler )
        {
        }

        /// <summary>
        /// Creates the delegate that provides the code path to the weak reference.
        /// </summary>
        protected override Action CreateHandler( WeakReference weakReference )
        {
            // Each call reads the weak target again. If the delegate has been collected, the call
            // does nothing and raises no error.
            return () =>
            {
                var actionObj = ( Action )weakReference.Target;
                if ( actionObj != null ) actionObj();
            };
        }
    }

    /// <summary>
    /// Provides a lightweight weak method with one parameter that is implmented using a generic type.
    /// </summary>
    public sealed class WeakActionHandler<T> : WeakHandler<Action<T>>
    {
        public WeakActionHandler( Action<T> handler ) : base(handler)
        {
        }

        protected override Action<T> CreateHandler( WeakReference weakReference )
        {
	        // Works like the parameterless version; the argument is passed through unchanged while
	        // the target is alive.
	        return t =>
	        {
	        	var actionObj = ( Action<T> )weakReference.Target;
	        	if ( actionObj != null ) actionObj( t );
	        };
        }
    }
}
