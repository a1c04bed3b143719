/*
 * Designer component for a copy-text button that adds its own caption, font, background colour and
 * translate settings on top of BaseCopyTextButton. The constructor gives each instance a new GUID
 * id, a 120 by 25 size, and the same default caption and component name. Text falls back to
 * ComponentName when empty. The font is resolved through GetLabelAttributes according to
 * UseFormFont. Toggling UseFormFont or OverrideBackgroundColor also names TextFont or
 * BackgroundColor, since those properties depend on the flags. Quick edit writes the caption and
 * builds the component name from it.
 */
using TorveNor.Design;
using NorbeTix.UI.Utilities;
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using NorbeTix.UI.Core.FormDesignerModel;

namespace Welnotec.Components
{
    public class CopyTextButton : BaseCopyTextButton, IComponentQuickEdit, IComponentReplacement, ITranslate
    {
        private LabelAttributes buttonFontAttributes;

        /// <summary>
        /// Protected so CopyTextLink can set it in its constructor and read it in its Text
        /// override.
        /// </summary>
        protected string text;

        private bool overrideBackgroundColor = false;

        private DesignerColor backgroundColor;

        private bool useFormFont;

        private bool translate;

        public CopyTextButton()
        {
            this.defaultComponentName = "Copy Text Button";
            this.ComponentId = Guid.NewGuid().ToString();
            this.RequestedWidth = 120;
            this.RequestedHeight = 25;
            this.buttonFontAttributes = new LabelAttributes();
            // The chained assignment gives both ComponentName and text the value of
            // defaultComponentName.
            this.text = this.ComponentName = this.defaultComponentName;
        }

        [ClientOption]
        [WritableValue]
        [TranslateValue]
        [HtmlEncodeValue]
        [PropertyClassification(1, "Button Text", new string[] { "Common Properties" })]
        public virtual string Text
        {
            get
            {
                // Only null or "" fall back; a whitespace-only caption is returned as is, unlike
                // ContentButtonBase, which uses IsNullOrWhiteSpace.
                if (string.IsNullOrEmpty(this.text))
                {
                    return this.ComponentName;
                }
                
                return this.text;
            }
            set
            {
                this.text = value;
                this.OnPropertyChanged("Text");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(16, "Button Font Attributes", new string[] { "View" })]
        [PropertyHiddenByValue("UseFormFont", true)]
        public LabelAttributes TextFont 
        {
            get
            {
                // The field is passed by ref, so GetLabelAttributes can replace the stored
                // attributes while choosing between form font and button font.
                return this.GetLabelAttributes(this.useFormFont, ref this.buttonFontAttributes);
            }
            set
            {
                // A null assignment stores fresh default attributes, so this setter never leaves
                // the field null.
                if (value == null)
                {
                    this.buttonFontAttributes = new LabelAttributes();
                }
                else
                {
                    this.buttonFontAttributes = value;
                }

                this.OnPropertyChanged("TextFont");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(15, "Use Form Font", new string[] { "View" })]
        public bool UseFormFont
        {
            get { return this.useFormFont; }
            set
            {
                // TextFont is named here because its getter reads useFormFont and it is hidden by
                // this flag.
                this.ChangeProperty(ref this.useFormFont, value, "UseFormFont", "TextFont");
            }
        }


        [ClientOption]
        [WritableValue]
        [PropertyClassification(45, "Override Background Color", new string[] { "View" })]
        public virtual bool OverrideBackgroundColor
        {
            get
            {
                return this.overrideBackgroundColor;
            }
            set
            {
                // BackgroundColor is named because its visibility in the designer depends on this
                // flag.
                this.ChangeProperty(ref this.overrideBackgroundColor, value, "OverrideBackgroundColor", "BackgroundColor");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(50, "Background Color", new string[] { "View" })]
        [PropertyHiddenByValue("OverrideBackgroundColor", true, false)]
        public DesignerColor BackgroundColor
        {
            get
            {
                return this.backgroundColor;
            }
            set 
            {
                this.ChangeProperty(ref this.backgroundColor, value, "BackgroundColor");
            }
        }

        [WritableValue]
        [PropertyClassification(20, "Translate Text", new string[] { "View" })]
        public bool Translate 
        {
            get { return this.translate; }
            set 
            { 
                this.ChangeProperty(ref this.translate, value, "Translate"); 
            }
        }

        #region IComponentQuickEdit Members

        string IComponentQuickEdit.EditorWatermark
        {
            get { return "Set Copy Button Text"; }
        }

        void IComponentQuickEdit.SetQuickEditValue(string value)
        {
            this.Text = value;
            // The value "Copy" with QuickComponentName "X" sets Text to "Copy" and ComponentName
            // to "Copy [X]".
            this.ComponentName = value + " [" + this.QuickComponentName + "]";
        }

        #endregion

        #region IComponentReplacement Members

        public string[] GetMergeProperties()
        {
            // Returns an empty array, so this component names no properties for merging.
            return new string[] { };
        }

        #endregion

        bool IComponentQuickEdit.CanGenerateLabel
        {
            get { return false; }
        }
    }
}
