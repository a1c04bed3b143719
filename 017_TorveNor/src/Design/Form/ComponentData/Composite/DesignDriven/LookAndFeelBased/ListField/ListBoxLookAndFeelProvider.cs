/*
 * Registers the list box look-and-feel under the name "List Box" and fixes it to single selection.
 * All other behaviour comes from the base list provider.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased.ListField
{
    [Writable]
    [Welnotec.Components.ClientOptionProvider]
    public class ListBoxLookAndFeelProvider : BaseListLookAndFeelProvider
    {
		public const string NAME = "List Box";
        public ListBoxLookAndFeelProvider()
        {
        }

        /// <summary>
        /// The owning component id is passed to the base constructor.
        /// </summary>
        public ListBoxLookAndFeelProvider(string owningComponentId) : base(owningComponentId)
        {
        }

        /// <summary>
        /// Declared with `new`, so it hides the base member instead of overriding it. Code that
        /// reaches this object through a base-typed reference still sees the base IsMultiSelect.
        /// </summary>
        [PropertyHidden]
        [Welnotec.Components.ClientOption]
        public new bool IsMultiSelect => false;
    }
}
