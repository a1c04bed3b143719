/*
 * Link-styled variant of CopyTextButton. It reuses the parent's caption, font and quick-edit flow,
 * sets its own defaults (name "Copy Text Link", 160 by 20 size), and adds underline and alignment
 * settings. OverrideBackgroundColor is replaced by a hidden auto-property, so setting it no longer
 * goes through the parent's ChangeProperty call that also names BackgroundColor.
 */
namespace Welnotec.Components
{
    using NorbeTix.UI.Core.FormDesignerModel;

    using TorveNor.Design;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Design.Properties;

    public class CopyTextLink : CopyTextButton, IComponentQuickEdit, IComponentReplacement
    {
        private LabelAlignment alignment = LabelAlignment.Left;

        private ShowUnderlineOptions showUnderline;

        private LabelVerticalAlignment labelVerticalAlignment = LabelVerticalAlignment.Middle;

        private bool translate = false;

        public CopyTextLink()
        {
            this.defaultComponentName = "Copy Text Link";
            this.RequestedWidth = 160;
            this.RequestedHeight = 20;
            // The CopyTextButton constructor runs first with button defaults; these assignments
            // overwrite its name, caption and size but keep its GUID and font.
            this.text = this.ComponentName = this.defaultComponentName;
        }

        [ClientOption]
        [WritableValue]
        [TranslateValue]
        [HtmlEncodeValue]
        [PropertyClassification(1, "Link Text", new string[] { "Common Properties" })]
        public override string Text
        {
            get
            {
                // Same rule as the parent: only null or "" falls back to ComponentName.
                if (string.IsNullOrEmpty(this.text))
                {
                    return this.ComponentName;
                }
                else
                {
                    return this.text;
                }
            }
            set
            {
                this.text = value;

                this.OnPropertyChanged("Text");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(21, "Show Underline", new string[] { "View" })]
        public ShowUnderlineOptions ShowUnderline
        {
            get 
            {
                return this.showUnderline;
            }
            set
            {
                // The event is raised on every set, even when the value is unchanged, unlike the
                // alignment setters, which use ChangeProperty.
                this.showUnderline = value;
                this.OnPropertyChanged("ShowUnderline");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(30, "Alignment", new string[] { "View" })]
        public LabelAlignment LabelAlignment
        {
            get
            {
                return this.alignment;
            }
            set
            {
                this.ChangeProperty(ref this.alignment, value, "LabelAlignment");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(40, "Vertical Alignment", new string[] { "View" })]
        public LabelVerticalAlignment LabelVerticalAlignment
        {
            get
            {
                return this.labelVerticalAlignment;
            }
            set
            {
                this.ChangeProperty(ref this.labelVerticalAlignment, value, "LabelVerticalAlignment");
            }
        }

        [ClientOption]
        [PropertyHidden]
        public override bool OverrideBackgroundColor
        {
            // The auto-property starts false and has its own storage, separate from the parent's
            // field.
            get;
            set;
        }

        #region IComponentQuickEdit Members

        string IComponentQuickEdit.EditorWatermark
        {
            // Only the watermark is replaced; SetQuickEditValue and CanGenerateLabel still come
            // from CopyTextButton.
            get { return "Set Copy Link Text"; }
        }

        #endregion
    }
}
