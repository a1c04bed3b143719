/*
 * Adapts any ContextBuilder for the edit panel. It forwards CreateContext to the wrapped builder,
 * and when that builder reports a created context, it raises creation again with that context
 * wrapped in EditEntityPanelContextProvider.
 */
using System;
using NorbeTix.UI.Core;
using TorveNor.Design.Properties;

namespace NorbeTix.UI.Controls.PropertyGrid.EditEntityPanelContext
{
    public sealed class EditEntityPanelContextBuilder : ContextBuilder
    {
        private ContextBuilder wrapped = null;

        public EditEntityPanelContextBuilder(ContextBuilder wrapped)
        {
            if (wrapped == null)
                throw new ArgumentNullException("wrapped");
            
            this.wrapped = wrapped;
            this.wrapped.ContextCreated += OnWrappedContextCreated;
        }

        private void OnWrappedContextCreated(object sender, EventArgs e)
        {
            IContextProvider wrappedContext = this.wrapped.Context;
            // A creation event with no context is dropped, so no wrapper is built around null.
            if (wrappedContext == null) return;
            
            OnContextCreated(new EditEntityPanelContextProvider(wrappedContext));
        }

        public override void CreateContext()
        {
            wrapped.CreateContext();
        }
    }
}
