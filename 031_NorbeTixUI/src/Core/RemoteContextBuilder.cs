/*
 * Registers an editor for the service's context and, when that returns a non-blank editing id,
 * raises OnContextCreated with a RemoteContextProvider for it. The context id is either fixed at
 * construction or read from a delegate at registration time. The work is moved off the UI thread
 * and, when a remote-context pool exists, run on that pool while the calling thread waits.
 */
using TorveNor.Design.Properties;
using TorveNor.SL;
using System;
using System.Threading;
using NorbeTix.UI.LocalServices;

namespace NorbeTix.UI.Core
{
    /// <summary>
    /// Builds a remote context.
    /// </summary>
    public sealed class RemoteContextBuilder : ContextBuilder
    {
        private bool persistent = false;
        protected string contextId;
        private string editingContextId = string.Empty;
        private Func<string> contextProvider;

        public RemoteContextBuilder(string contextId, bool persistent = false)
        {
            this.persistent = persistent;
            this.contextId = contextId;
            this.contextProvider = null;
        }

        public RemoteContextBuilder(Func<string> contextProvider, bool persistent = false)
        {
            this.persistent = persistent;
            this.contextId = null;
            this.contextProvider = contextProvider;
        }


        /// <summary>
        /// Performs the async operation of creating a context.
        /// </summary>
        public override void CreateContext()
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                // Creation blocks while waiting on the pool, so it is moved off the UI thread.
                SilverDispatcher.StartThread(CreateContextInBackground);
            }
            else
                CreateContextInBackground();
        }

        private void CreateContextInBackground()
        {
            IThreadPool pool = LocalServicesHelper.RemoteContextPool;

            if (pool != null)
            {
                AutoResetEvent handle = new AutoResetEvent(false);
                pool.RunAsync(CreateContextInternal, (w) =>
                {
                    handle.Set();
                });
                // Waits for the pool's completion callback, so editingContextId is set before it
                // is read below.
                handle.WaitOne();
            }
            else
                CreateContextInternal();
            
            if (!String.IsNullOrWhiteSpace(editingContextId))
                OnContextCreated(new RemoteContextProvider(editingContextId, persistent));
        }
        private void CreateContextInternal()
        {
            if (contextProvider != null)
                this.contextId = contextProvider();
            ContextProviderService client = ContextProviderService.Instance;
            editingContextId = client.RegisterEditor(SilverServices.Context, contextId);
        }
    }
}
