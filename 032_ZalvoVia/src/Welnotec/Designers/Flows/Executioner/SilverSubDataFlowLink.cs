/*
 * A link-style control on the sub-dialog flow base that adds text layout and styling: horizontal
 * and vertical alignment, an underline option and a font that can follow the form font. The flow
 * ID, inputs, outputs and text come from the base. Like the image control, it adds no handler to
 * GetFlow, so picking a flow rebuilds the mappings only if a handler is attached to that event.
 */
using Welnotec.Components;
using NorbeTix.UI;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace Welnotec.Designers.Flows.Executioner
{
    [Writable]
    [CategoryClassification(0, new[] { " Data" })]
    [CategoryClassification(1, new[] { "Input Data" })]
    [CategoryClassification(2, new[] { "Flow Data" })]
    public class SilverSubDataFlowLink : SubDataFlowControlBase
    {
        LabelAttributes buttonFontAttributes;

        // New links start centred horizontally, and in the middle vertically through the field
        // below.
        LabelAlignment alignment = LabelAlignment.Center;

        [WritableValue]
        [PropertyClassification(30, "Alignment", new string[] { "View" })]
        public LabelAlignment LabelAlignment
        {
            get
            {
                return alignment;
            }
            set
            {
                alignment = value;
                OnPropertyChanged("LabelAlignment");
            }
        }

        LabelVerticalAlignment labelVerticalAlignment = LabelVerticalAlignment.Middle;
        [WritableValue]
        [PropertyClassification(40, "Vertical Alignment", new[] { "View" })]
        public LabelVerticalAlignment LabelVerticalAlignment
        {
            get
            {
                return labelVerticalAlignment;
            }
            set
            {
                labelVerticalAlignment = value;
                OnPropertyChanged("LabelVerticalAlignment");
            }
        }

        [WritableValue]
        [PropertyClassification(20, "Button Font Attributes", new string[] { "View" })]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes TextFont
        {
            get
            {
                // The font shown depends on useFormFont, which is why the UseFormFont setter also
                // raises TextFont.
                return GetLabelAttributes(useFormFont, ref buttonFontAttributes);
            }
            set
            {
                // Null is replaced by a fresh LabelAttributes, so the stored font is not null
                // after a set.
                if (value == null)
                    this.buttonFontAttributes = new LabelAttributes();
                else
                    this.buttonFontAttributes = value;
                this.OnPropertyChanged("TextFont");
            }
        }

        ShowUnderlineOptions showUnderline;

        [WritableValue]
        [PropertyClassification(21, "Show Underline", new string[] { "View" })]
        public ShowUnderlineOptions ShowUnderline
        {
            get
            {
                return showUnderline;
            }
            set
            {
                showUnderline = value;
                OnPropertyChanged("ShowUnderline");
            }
        }

        bool useFormFont = false;
        [WritableValue]
        [PropertyClassification(15, "Use Form Font", new string[] { "View" })]
        public bool UseFormFont
        {
            get
            {
                return useFormFont;
            }
            set
            {
                // Raises both names by hand, as the button does through ChangeProperty, because
                // TextFont is hidden while the form font is used.
                useFormFont = value;
                this.OnPropertyChanged("UseFormFont");
                this.OnPropertyChanged("TextFont");
            }
        }

        public override string GetFlowId()
        {
            // The same field that the base FlowId property reads and writes.
            return flowId;
        }

        public override FormCustomRuleInput[] GetFlowInputs()
        {
            return FlowInputs;
        }

        public override FormDataFlowOutput[] GetFlowOutputs()
        {
            return FlowOutputs;
        }
    }
}
