/*
 * Label variant whose text is edited with a rich text editor; storage, the data-bound placeholder
 * and validation all come from the base label.
 */
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using Welnotec.Components;

namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased.LabelField
{
    [Writable]
    [ClientOptionProvider]
    public class RichTextLabelLookAndFeelProvider : BaseLabelLookAndFeelProvider
    {
        public const string NAME = "Rich Text";

        public RichTextLabelLookAndFeelProvider()
            : base()
        {
        }

        public RichTextLabelLookAndFeelProvider(string owningComponentId) : base(owningComponentId)
        {
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(1, "Rich Text", new String[] { "Look And Feel" })]
        [RichTextInputEditor(true)]
        [PropertyHiddenByValue(nameof(StaticInput), true)]
        public override string Text
        {
            get
            {
                // Reads and writes the base Text, so in data mode the "[DataName]" placeholder is
                // returned just as for plain labels.
                return base.Text;
            }
            set
            {
                base.Text = value;
                OnPropertyChanged(nameof(Text));
            }
        }
    }
}
