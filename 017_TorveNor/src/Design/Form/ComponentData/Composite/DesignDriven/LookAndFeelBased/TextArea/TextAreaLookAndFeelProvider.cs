/*
 * Plain text area registered under the name "Text Area". It adds nothing to the base provider
 * apart from the two constructors.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased.TextArea
{
    [Writable]
    [Welnotec.Components.ClientOptionProvider]
    public class TextAreaLookAndFeelProvider : BaseTextAreaLookAndFeelProvider
    {
        public const string NAME = "Text Area";

        public TextAreaLookAndFeelProvider()
        {

        }
        public TextAreaLookAndFeelProvider(string owningComponentId) : base(owningComponentId)
        {
        }
    }
}
