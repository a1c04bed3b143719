/*
 * Defines the settings of a wizard button. The constructor gives it the text "Previous", a
 * requested size of 120 by 25 and a fresh Guid string as its component id. The button text lives
 * in the base ComponentName rather than in a field here. Setting UseFormFont or
 * OverrideBackgroundColor also passes the name of the property hidden by that flag to
 * ChangeProperty.
 */
using System;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Utilities;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities.validation.Rules;

namespace Welnotec.Components
{
    [Writable]
    public class SilverWizardPreviousButton : ContentBase<object>, IActionableFormComponent, ITranslate
    {
        private bool useFormFont;
        private LabelAttributes buttonFontAttributes;
        private bool translate;
        private string cssClass;
        private bool overrideBackgroundColor;
        private DesignerColor backgroundColor;

        public SilverWizardPreviousButton()
        {
            Initialize();
        }
        /// <summary>
        /// Runs once from the constructor, so each instance gets its own new ComponentId.
        /// </summary>
        private void Initialize()
        {
            ComponentId = Guid.NewGuid().ToString();
            RequestedWidth = 120;
            RequestedHeight = 25;
            // Starts with a non-null LabelAttributes so the TextFont getter has an object to pass
            // by ref.
            buttonFontAttributes = new LabelAttributes();


            this.Text = "Previous";
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(20, "Button Font Attributes", "View")]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes TextFont
        {
            // Passes the field by ref together with useFormFont to the base helper, so the helper
            // can replace the stored object as well as read it.
            get { return base.GetLabelAttributes(this.useFormFont, ref this.buttonFontAttributes); }
            set
            {
                // A null value is replaced by a new LabelAttributes, which keeps the field
                // non-null for the getter.
                if (value == null)
                {
                    this.buttonFontAttributes = new LabelAttributes();
                }
                else
                {
                    this.buttonFontAttributes = value;
                }

                base.OnPropertyChanged("TextFont");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(15, "Use Form Font", "View")]
        public bool UseFormFont
        {
            get { return this.useFormFont; }
            // Also names TextFont, because the TextFont getter reads useFormFont and the designer
            // hides TextFont by this flag.
            set { this.ChangeProperty<bool>(ref this.useFormFont, value, new string[] { "UseFormFont", "TextFont" }); }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(1, "Text", "Data")]
        [EmptyStringRule(BreakLevel.Fatal)]
        [HtmlEncodeValue]
        [TranslateValue]
        public string Text
        {
            // Text has no field of its own; it reads and writes the base ComponentName, and is
            // checked by EmptyStringRule at the Fatal level.
            get { return base.ComponentName; }
            set { base.ComponentName = value; }
        }

        [WritableValue]
        [PropertyClassification(40, "Translate Text", "View")]
        public bool Translate
        {
            get { return this.translate; }
            set { this.ChangeProperty<bool>(ref this.translate, value, "Translate"); }
        }
        
        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public String CssClass
        {
            get { return cssClass; }
            set
            {
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }
        
        [ClientOption]
        [WritableValue]
        [PropertyClassification(45, "Override Background Color", "View")]
        public bool OverrideBackgroundColor
        {
            get => overrideBackgroundColor;
            // Also names BackgroundColor, whose designer visibility depends on this flag.
            set => ChangeProperty(ref overrideBackgroundColor, value
                , nameof(OverrideBackgroundColor), nameof(BackgroundColor));
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(50, "Background Color", "View")]
        [PropertyHiddenByValue("OverrideBackgroundColor", true, false)]
        public DesignerColor BackgroundColor
        {
            get => backgroundColor;
            set => ChangeProperty(ref backgroundColor, value
                , nameof(BackgroundColor));
        }
    }
}
