using System;
using System.Linq;
using TorveNor.Design.Properties;

namespace NorbeTix.UI.Core
{
    /// <summary>
    /// This class is providing a context, given a context builder. Sometimes, the creation of a context can be slow,
    /// or blocking. So, implementors of this class should operate in background when they can.
    /// 
    /// This class is a disposable. Once you are done with this class or a context has been sent from it, be sure to call Dispose.
    /// </summary>
    public abstract class ContextBuilder : IDisposable
    {
        private IContextProvider createdContext = null;
        private bool wasDisposed = false;
        private bool wasContextSent = false;

        public abstract void CreateContext();

        public event EventHandler ContextCreated;

        /// <summary>
        /// Called with null when creation failed. If the builder was already disposed or nobody
        /// listens, the new context is released at once through Dispose.
        /// </summary>
        protected virtual void OnContextCreated(IContextProvider createdContext)
        {
            this.createdContext = createdContext;

            if (!wasDisposed && ContextCreated != null)
                ContextCreated(this, EventArgs.Empty);
            else
                Dispose();
        }

        public virtual IContextProvider Context
        {
            // Reading a non-null Context counts as handing it off, so Dispose will no longer
            // cancel its edit.
            get
            {
                if (createdContext != null)
                    wasContextSent = true;

                return createdContext;
            }
        }

        /// <summary>
        /// Repeat calls are harmless because the context is cleared. A context never read is
        /// cancelled with Canceled before being disposed.
        /// </summary>
        public void Dispose()
        {
            if (createdContext != null)
            {
                if (!wasContextSent)
                {
                    createdContext.EditComplete(EditCompleteType.Canceled);
                }

                if (createdContext is IDisposable)
                {
                    ((IDisposable)createdContext).Dispose();
                }

                createdContext = null;
            }

            wasDisposed = true;
        }
    }
}
