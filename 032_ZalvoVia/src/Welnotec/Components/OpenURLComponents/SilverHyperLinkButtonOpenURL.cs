/*
 * A hyperlink-style URL-opening button that adds label font, underline, translation and alignment
 * settings to OpenURLButtonBase. It redeclares ComponentName to attach designer attributes and to
 * notify Text as well, because Text reads ComponentName. LabelAttributes is read through
 * GetLabelAttributes with the UseFormFont flag, so a change to that flag also names
 * LabelAttributes. The defaults are translated text aligned left and vertically centred, and
 * showUnderline starts at its enum's zero value.
 */
using NorbeTix.UI.Utilities;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;


namespace Welnotec.Components.OpenURLComponents
{
    public class SilverHyperLinkButtonOpenURL : OpenURLButtonBase
    {
        LabelAttributes labelAttributes;
        private bool useFormFont = false;
        private bool translate = true;
        private LabelAlignment alignment = LabelAlignment.Left;
        private LabelVerticalAlignment labelVerticalAlignment = LabelVerticalAlignment.Middle;
        private ShowUnderlineOptions showUnderline;

        /// <summary>
        /// Without the override keyword this declaration hides the base member. A reference typed
        /// as the base class reaches the base property and gets neither these attributes nor these
        /// notifications.
        /// </summary>
        [PropertyClassification(0, "Name", new string[] { "Common Properties" })]
        [WritableValue()]
        public string ComponentName
        {
            get { return base.ComponentName; }
            // Text is raised too because OpenURLButtonBase.Text reads ComponentName.
            set { base.ComponentName = value;
                  this.OnPropertyChanged("ComponentName");
                  this.OnPropertyChanged("Text");
                }
        }

        [WritableValue()]
        [PropertyClassification(20, "Label Attributes", new string[] {"View"})]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes LabelAttributes
        {
            // The value depends on useFormFont, and the field is passed by ref to the helper.
            get { return GetLabelAttributes(this.useFormFont, ref this.labelAttributes); }
            set { 
                // Unlike SilverButtonOpenURL.TextFont, this setter stores a null value as given.
                labelAttributes = value;
                OnPropertyChanged("LabelAttributes");
            }
        }

        [WritableValue()]
        [PropertyClassification(21, "Show Underline", new string[] { "View" })]
        public ShowUnderlineOptions ShowUnderline
        {
            get { return this.showUnderline; }
            set
            {
                // This setter has no equality check, so every assignment notifies.
                this.showUnderline = value;
                this.OnPropertyChanged("ShowUnderline");
            }
        }

        [WritableValue()]
        [PropertyClassification(15, "Use Form Font", new string[] { "View" })]
        public bool UseFormFont
        {
            get { return this.useFormFont; }
            set
            {
                // LabelAttributes is named as well because its getter depends on this flag.
                this.ChangeProperty(ref this.useFormFont, value, "UseFormFont", "LabelAttributes");
            }
        }

        [WritableValue()]
        [PropertyClassification(16, "Translate Text", new string[] { "View" })]
        public bool Translate
        {
            get { return this.translate; }
            set
            {
                this.ChangeProperty(ref this.translate, value, "Translate");
            }
        }


        [WritableValue()]
        [PropertyClassification(30, "Alignment", new string[] { "View" })]
        public LabelAlignment LabelAlignment
        {
            get { return alignment; }
            set
            {
                this.ChangeProperty(ref this.alignment, value, "LabelAlignment");
            }

        }

        [WritableValue()]
        [PropertyClassification(40, "Vertical Alignment", new string[] { "View" })]
        public LabelVerticalAlignment LabelVerticalAlignment
        {
            get { return labelVerticalAlignment; }
            set
            {
                this.ChangeProperty(ref this.labelVerticalAlignment, value, "LabelVerticalAlignment");
            }
        }
    }
}
