/*
 * Lets an event source call back into an instance without keeping it alive. The instance is held
 * only through a weak reference, and each event is forwarded to OnEventAction together with that
 * instance. Once the instance has been collected, the next event runs OnDetachAction instead.
 * Dispose runs the same detach step.
 */
using System;

namespace NorbeTix.UI.Core
{
    public class WeakEventListener<TInstance, TSource, TEventArgs> : IDisposable
        where TInstance : class
    {
        private WeakReference handler;

        private bool disposed;

        public Action<TInstance, TSource, TEventArgs> OnEventAction { get; set; }

        public Action<WeakEventListener<TInstance, TSource, TEventArgs>> OnDetachAction { get; set; }

        public WeakEventListener(TInstance instance)
        {
            if (null == instance)
            {
                throw new ArgumentNullException("instance");
            }

            handler = new WeakReference(instance);
        }

        public void OnEvent(TSource source, TEventArgs eventArgs)
        {
            var instance = (TInstance)handler.Target;
            if (null != instance)
            {
                if (null != OnEventAction)
                {
                    OnEventAction(instance, source, eventArgs);
                }
            }
            else
            {
                Detach();
            }
        }

        public void Detach()
        {
            if (null != OnDetachAction)
            {
                OnDetachAction(this);
                // Cleared after one call so that Detach, Dispose and later events run the detach
                // callback at most once.
                OnDetachAction = null;
            }
        }

        public void Dispose()
        {
            if (!disposed)
            {
                Detach();
                disposed = true;
            }
            GC.SuppressFinalize(this);
        }
    }
}
