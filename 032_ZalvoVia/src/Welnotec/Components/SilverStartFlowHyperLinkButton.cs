/*
 * Start-flow button shown as a hyperlink, with properties the form designer stores and lists in
 * its grid. Its caption is kept in ComponentName. It also stores an underline option, a font that
 * can defer to the form font, and horizontal and vertical text alignment. Settings with dependants
 * go through ChangeProperty with the extra property names; ShowUnderline sets its field directly
 * and then notifies.
 */
using System;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.Form;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.ConfigurationStorage;
using TorveNor;
using TorveNor.Design.Flow.CoreSteps;
using NorbeTix.UI.Utilities;
using TorveNor.Utilities.validation.Rules;

namespace Welnotec.Components
{
    public class SilverStartFlowHyperLinkButton : BaseStartFlowButton<Object>
    {
        LabelAttributes buttonFontAttributes;
        /// <summary>
        /// Starts at the enum's default value until the designer sets it.
        /// </summary>
        ShowUnderlineOptions showUnderline;
        [WritableValue]
        [PropertyClassification(1, "Text", new string[] { "Common Properties" })]
        [EmptyStringRule(BreakLevel.SevereUsabilityIssue)]
        public string Text
        {
            get
            {
                // The caption and ComponentName are one value; changing either changes both.
                return ComponentName;
            }
            set
            {
                ComponentName = value;
            }
        }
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
                // OnPropertyChanged runs on every set, even when the value is unchanged.
                showUnderline = value;
                OnPropertyChanged("ShowUnderline");
            }
        }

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
                // TextFont is passed as well, because its visibility and getter result depend on
                // useFormFont.
                this.ChangeProperty(ref useFormFont, value, "UseFormFont", "TextFont");
            }
        }

        [WritableValue]
        [PropertyClassification(20, "Button Font Attributes", new string[] { "View" })]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes TextFont
        {
            get
            {
                // GetLabelAttributes gets the flag and the field by ref, so it may return or
                // assign the stored attributes.
                return GetLabelAttributes(useFormFont, ref buttonFontAttributes);
            }
            set
            {
                // Null is replaced with new LabelAttributes, so the field is not null after a set.
                if (value == null)
                    buttonFontAttributes = new LabelAttributes();
                else
                    buttonFontAttributes = value;
                OnPropertyChanged("TextFont");
            }
        }

        bool useFormFont = false;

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
                this.ChangeProperty(ref alignment, value, "LabelAlignment");
            }
        }

        /// <summary>
        /// Text is centred horizontally until the designer picks another alignment.
        /// </summary>
        LabelAlignment alignment = LabelAlignment.Center;

        [WritableValue]
        [PropertyClassification(40, "Vertical Alignment", new string[] { "View" })]
        public LabelVerticalAlignment LabelVerticalAlignment
        {
            get
            {
                return labelVerticalAlignment;
            }
            set
            {
                this.ChangeProperty(ref labelVerticalAlignment, value, "LabelVerticalAlignment");
            }
        }

        /// <summary>
        /// Text is vertically centred by default.
        /// </summary>
        LabelVerticalAlignment labelVerticalAlignment = LabelVerticalAlignment.Middle;
    }
}
