/*
 * Exposes a wrapped context provider through an EditEntityPanelContextGenerator root, so the panel
 * sees its category tree with single-child categories folded away, while IsAsync follows the
 * wrapped provider.
 */
using NorbeTix.UI.Core;
using TorveNor.Design.Properties;

namespace NorbeTix.UI.Controls.PropertyGrid.EditEntityPanelContext
{
    public sealed class EditEntityPanelContextProvider : GeneratorBasedContextProvider
    {
        private IContextProvider context;

        public EditEntityPanelContextProvider(IContextProvider context)
        {
            this.context = context;
            this.RootGenerator = new EditEntityPanelContextGenerator(context);
        }

        public override bool IsAsync
        {
            get 
            {
                return this.context != null && this.context.IsAsync;
            }
        }
    }
}
