/*
 * A URL-opening button that adds font and background-color settings to OpenURLButtonBase. TextFont
 * is read through GetLabelAttributes together with the UseFormFont flag. Changing UseFormFont
 * therefore also names TextFont when ChangeProperty is called, and changing
 * OverrideBackgroundColor also names BackgroundColor, whose editor visibility is tied to that
 * flag.
 */
using TorveNor.Design.Properties.Attributes;
using NorbeTix.UI.Forms;
using TorveNor.Design.Properties;
using NorbeTix.UI.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.ConfigurationStorage;
namespace Welnotec.Components.OpenURLComponents
{
    public class SilverButtonOpenURL : OpenURLButtonBase
    {
        /// <summary>
        /// By default the button uses its own font and no background override, and the color starts
        /// as null.
        /// </summary>
        private bool useFormFont = false;
        private bool overrideBackgroundColor = false;
        private DesignerColor backgroundColor = null;

        private LabelAttributes buttonFontAttributes;
        [PropertyClassification(20, "Button Font Attributes", new string[] {"View"})]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        [WritableValue()]
        public LabelAttributes TextFont
        {
            get
            {
                // The result depends on useFormFont, and the field is passed by ref to the helper.
                return GetLabelAttributes(this.useFormFont, ref this.buttonFontAttributes);
            }
            set
            {
                // A null assignment is replaced with a new LabelAttributes instance, so this
                // setter never stores null.
                if (value == null)
                    this.buttonFontAttributes = new LabelAttributes();
                else
                    this.buttonFontAttributes = value;

                this.OnPropertyChanged("TextFont");
            }
        }

        [WritableValue()]
        [PropertyClassification(15, "Use Form Font", new string[] { "View" })]
        public bool UseFormFont
        {
            get { return this.useFormFont; }
            set
            {
                // TextFont is named as well because its getter depends on this flag.
                this.ChangeProperty(ref this.useFormFont, value, "UseFormFont", "TextFont");
            }
        }

        [WritableValue()]
        [PropertyClassification(45, "Override Background Color", new string[] { "View" })]
        public bool OverrideBackgroundColor
        {
            get { return this.overrideBackgroundColor; }
            set
            {
                this.ChangeProperty(ref this.overrideBackgroundColor, value, "OverrideBackgroundColor", "BackgroundColor");
            }
        }

        [WritableValue()]
        [PropertyClassification(50, "Background Color", new string[] { "View" })]
        [PropertyHiddenByValue("OverrideBackgroundColor", true)]
        public DesignerColor BackgroundColor
        {
            get { return this.backgroundColor; }
            set
            {
                this.ChangeProperty(ref this.backgroundColor, value, "BackgroundColor");
            }
        }
    }
}
