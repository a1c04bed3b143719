/*
 * Designer component for a button whose caption defaults to "Remove Data". It mirrors the add
 * button's caption, font, CSS class, translation and background color properties, and each setter
 * raises a change notification when called. Flags that control another property's value or
 * visibility also notify that property. Construction gives the button a new GUID id, a 120 by 25
 * requested size and default font attributes, then sets the caption through its property.
 */
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Utilities.validation.Rules;
using System;


namespace Welnotec.Components
{
    public class DataRepeaterRemoveButton: ContentBase<object>, ITranslate, IActionableFormComponent
    {

        private bool isFontAttributesInitialized = false;

        private bool useFormFont = false;
        [WritableValue]
        [PropertyClassification(15, "Use Form Font", new[] { "View" })]
        public bool UseFormFont
        {
            get
            {
                return useFormFont;
            }
            set
            {
                // Raising TextFont too matters because TextFont's getter takes useFormFont into
                // account and is hidden when this flag is true.
                ChangeProperty(ref useFormFont, value, nameof(UseFormFont), nameof(TextFont));
            }
        }

        private NorbeTix.UI.Utilities.LabelAttributes buttonFontAttributes;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(20, "Button Font Attributes", new[] { "Common" })]
        [PropertyHiddenByValue(nameof(UseFormFont), true, true)]
        public NorbeTix.UI.Utilities.LabelAttributes TextFont
        {
            get
            {
                // The flag and the field, passed by ref, go to the shared helper, which may swap
                // in different attributes when the form font is in use.
                return GetLabelAttributes(useFormFont, ref buttonFontAttributes);
            }
            set
            {
                // Null is replaced by default attributes, so the backing field stays non-null once
                // any value has been set.
                if (value == null)
                {
                    buttonFontAttributes = new NorbeTix.UI.Utilities.LabelAttributes();
                }
                else
                {
                    buttonFontAttributes = value;
                }
                OnPropertyChanged(nameof(TextFont));
            }
        }

        private string text;
        [TranslateValue]
        [HtmlEncodeValue]
        [ClientOption]
        [WritableValue]
        [PropertyClassification(1, "Text", new[] { "Data" })]
        [EmptyStringRule(TorveNor.BreakLevel.Fatal)]
        public string Text
        {
            get
            {
                // Falls back to ComponentName when no caption is stored, so the button never reads
                // as empty while it has a name.
                if (!string.IsNullOrEmpty(text))
                {
                    return text;
                }
                return ComponentName;
            }
            set
            {
                // Null or empty input is replaced by ComponentName before storing; setting "" on
                // "btnX" stores "btnX".
                text = string.IsNullOrEmpty(value) ? ComponentName : value;
                OnPropertyChanged(nameof(Text));
            }
        }
        private bool translate;
        [WritableValue]
        [PropertyClassification(40, "Translate Text", new[] { "View" })]
        public bool Translate
        {
            get
            {
                return translate;
            }
            set
            {
                ChangeProperty(ref translate, value, nameof(Translate));
            }
        }

        private string cssClass;
        [WritableValue]
        [PropertyClassification(-5, "Css Class", new[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, required: false)]
        [ClientOption]
        public string CssClass
        {
            get
            {
                return cssClass;
            }
            set
            {
                // There is no equality check, so every assignment raises CssClass's notification.
                cssClass = value;
                OnPropertyChanged(nameof(CssClass));
            }
        }

        private bool overrideBackgroundColor;
        [WritableValue]
        [PropertyClassification(45, "Override Background Color", new[] { "View" })]
        [ClientOption]
        public bool OverrideBackgroundColor
        {
            get
            {
                return overrideBackgroundColor;
            }
            set
            {
                // BackgroundColor is notified too, since PropertyHiddenByValue shows it only while
                // this flag is true.
                ChangeProperty(ref overrideBackgroundColor, value, nameof(OverrideBackgroundColor), nameof(BackgroundColor));
            }
        }


        private NorbeTix.UI.Utilities.DesignerColor backgroundColor;
        [WritableValue]
        [PropertyClassification(50, "Background Color", new[] { "View" })]
        [PropertyHiddenByValue(nameof(OverrideBackgroundColor), true, false)]
        [ClientOption]
        public NorbeTix.UI.Utilities.DesignerColor BackgroundColor
        {
            get
            {
                return backgroundColor;
            }
            set
            {
                ChangeProperty(ref backgroundColor, value, nameof(BackgroundColor));
            }
        }


        public DataRepeaterRemoveButton()
        {
            // The GUID string gives each button a distinct ComponentId.
            ComponentId = Guid.NewGuid().ToString();
            RequestedWidth = 120;
            RequestedHeight = 25;
            buttonFontAttributes = new NorbeTix.UI.Utilities.LabelAttributes();
            // The caption is set last through the property. Its non-empty value bypasses the
            // ComponentName fallback.
            Text = "Remove Data";
        }
    }
}
