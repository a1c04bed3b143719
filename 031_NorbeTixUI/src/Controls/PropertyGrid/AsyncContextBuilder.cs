/*
 * Runs a derived builder's context creation either on a background thread or synchronously,
 * depending on the parent context. Derived classes implement CreateContext(bool) and report the
 * result through OnContextCreated.
 */
using System;
using TorveNor.Design.Properties;
using NorbeTix.UI.Core;

namespace NorbeTix.UI.Controls.PropertyGrid
{
    public abstract class AsyncContextBuilder : ContextBuilder
    {
        protected IContextProvider ParentContext { get; private set; }

        public AsyncContextBuilder(IContextProvider parentContext)
        {
            this.ParentContext = parentContext;
        }

        public sealed override void CreateContext()
        {
            // With no parent or an async parent, the work runs on a background thread. An
            // exception there shows an error popup and reports a null context, so ContextCreated
            // listeners still hear back.
            if (this.ParentContext == null || this.ParentContext.IsAsync)
                TorveNor.SL.SilverDispatcher.StartThread(() =>
                {
                    try
                    {
                        CreateContext(true);
                    }
                    catch (Exception e)
                    {
                        SilverErrorPopup.ShowExeption("Error creating context provider.", e);
                        OnContextCreated(null);
                    }
                });
            else
                CreateContext(false);
        }

        protected abstract void CreateContext(bool inBackground);
    }
}
