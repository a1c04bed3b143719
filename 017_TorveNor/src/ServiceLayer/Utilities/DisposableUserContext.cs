/*
 * Wraps a registered user context so that a using block can pop it from UserContextHolder on
 * dispose. Account lookups are forwarded to the wrapped context.
 */
using System;

namespace TorveNor.ServiceLayer.Utilities
{
    public class DisposableUserContext : AbstractUserContext, IDisposable
    {
        protected readonly AbstractUserContext context;

        private bool disposed = false;

        public DisposableUserContext(AbstractUserContext context) : this(context, true)
        {
        }

        /// <summary>
        /// UserContextHolder passes autoRegister false because it has already pushed the context
        /// before creating the wrapper. The public constructor registers at once.
        /// </summary>
        internal DisposableUserContext(AbstractUserContext context, bool autoRegister)
        {
            this.context = context;

            if (autoRegister)
            {
                UserContextHolder.Register(context);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if(!disposed)
            {
                // Unregistering happens only on an explicit Dispose, not from the finalizer, and
                // the disposed flag stops a second Dispose from popping again.
                if(disposing)
                {
                    UnRegister();
                }
            }

            disposed = true;
        }

        protected virtual void UnRegister()
        {
            UserContextHolder.UnRegister(context);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~DisposableUserContext()
        {
            Dispose(false);
        }

        public override Services.Accounts.Account GetAccount()
        {
            return this.context.GetAccount();
        }
    }
}
