/*
 * A plain button whose caption falls back to "Button". All text handling is inherited from
 * ButtonBaseLookAndFeelProvider.
 */
using TorveNor.Utilities.Data;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Form.ComponentData.Composite.DesignDriven.BehaviourBased;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased;
using TorveNor.ComponentData;
using Welnotec.Components;

namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased.Button
{
    [Writable]
    [ClientOptionProvider]
    public class ButtonLookAndFeelProvider : ButtonBaseLookAndFeelProvider
    {
        public const string NAME = "Button";

        [PropertyHidden]
        public override string DefaultText => NAME;

        public ButtonLookAndFeelProvider() : base()
        {
        }
    }
}
