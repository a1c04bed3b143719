/*
 * Context provider tied to one form surface. Each value change, whether on this provider or on an
 * owned provider, first runs the base handling and then marks the form as changed.
 */
using NorbeTix.UI.Forms;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Internal.Commands;
using Welnotec.Designers.Forms.Containers;
using NorbeTix.UI.Core.FormDesignerModel;


namespace TorveNor.ComponentData
{
    public class FormContextProvider : BlenderContextProvider
    {
        private readonly FormSurface form;

        /// <summary>
        /// A provider passed here is added as an owned provider, so its changes also reach
        /// OwnedContextValueChanged.
        /// </summary>
        public FormContextProvider(FormSurface form, IContextProvider provider = null)
        {
            this.form = form;
            if (provider != null)
            {
                AddProvider(provider);
            }
        }

        public override void ValueChanged(IContextProviderCommand command)
        {
            base.ValueChanged(command);
            // Runs after the base call, so the form is flagged only once the base processing has
            // returned.
            form.SetChanged();
        }

        public override void OwnedContextValueChanged(IContextProvider contextProvider, IContextProviderCommand command)
        {
            base.OwnedContextValueChanged(contextProvider, command);
            form.SetChanged();
        }
	}
}
