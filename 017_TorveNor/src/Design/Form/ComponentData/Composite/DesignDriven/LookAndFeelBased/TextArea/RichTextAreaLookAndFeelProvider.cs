/*
 * Rich text flavour of the text area. It is taller by default (350 instead of 80) and hides the
 * watermark. It overrides Text only to attach a rich text editor and move it to position 7 in the
 * "Look And Feel" group. Reading and writing still go through the same StaticInput-gated
 * DefaultValue as the base class.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased.TextArea
{
    [Writable]
    [Welnotec.Components.ClientOptionProvider]
    public class RichTextAreaLookAndFeelProvider : BaseTextAreaLookAndFeelProvider
    {
        public const string Name = "Rich Text Area";

        [PropertyHidden]
        public override double DefaultHeight { get; set; } = 350;

        public RichTextAreaLookAndFeelProvider()
        {
        }
        public RichTextAreaLookAndFeelProvider(string owningComponentId) : base(owningComponentId)
        {
        }

        /// <summary>
        /// Turns the watermark off for rich text, while the plain text area keeps the base value of
        /// true.
        /// </summary>
        public override bool IsWatermarkVisible => false;

        [WritableValue]
        [Welnotec.Components.ClientOption]
        [RichTextInputEditor(true)]
        [TorveNor.Design.Properties.PropertyHiddenByValue("StaticInput", (object)true, false)]
        [TorveNor.Design.Properties.PropertyClassification(7, "Text", new string[] { "Look And Feel" })]
        public override string Text
        {
            get
            {
                {
                    return string.IsNullOrEmpty(this.DefaultValue) ? string.Empty : this.DefaultValue;
                }
            }
            set
            {
                {
                    DefaultValue = value;
                    OnPropertyChanged("Text");
                }
            }
        }
    }
}
