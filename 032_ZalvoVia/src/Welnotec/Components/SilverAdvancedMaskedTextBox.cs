/*
 * Holds the settings of a masked text box whose value is a string: the mask type, a custom regex,
 * an optional custom display mask, static text, maximum length, label styling, watermark and CSS
 * class. ShowCustomDisplayMask is derived from TextType and OverrideDisplayMask, so those two
 * setters also raise a notification for it. The Text property is kept in DefaultValue and is only
 * kept while StaticInput is true, so StaticInput must be set before Text. The class meets
 * IRaiseValueChangeEventOnExit with a plain auto-property.
 */
using System;
using NorbeTix.UI.Utilities;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form.ComponentData;
using TorveNor.Design.Properties;

namespace Welnotec.Components
{
    public class SilverAdvancedMaskedTextBox : DataContentBase<object, string>, IRaiseValueChangeEventOnExit
    {
        private bool staticinput;
        private TextType textType;
        private string customRegex;
        private string customDisplayMask;
        private int maximumNumber;
        private bool overrideDisplayMask;
        public const int Minimum_Length = 0;
        /// <summary>
        /// This is what MaximumNumber reports while no length, or a length of 0, has been stored.
        /// </summary>
        public const int Maximum_Length = 65535;
        private LabelAttributes labelAttributes;
        private bool useFormFont = false;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(4, "Value Type", new []{ "Common Properties" })]
        public TextType TextType
        {
            get { return textType; }
            set
            {
                textType = value; 
                // CustomDisplayMask and ShowCustomDisplayMask are notified too, because
                // ShowCustomDisplayMask reads TextType.
                OnPropertyChanged("TextType");
                OnPropertyChanged("CustomDisplayMask");
                OnPropertyChanged("ShowCustomDisplayMask");
            }
        }

        [WritableValue]
        [PropertyClassification(5, "Custom Mask (Regex)", new[] { "Common Properties" })]
        [ PropertyHiddenByValue("TextType", TextType.Custom, false)]
        public string CustomRegex
        {
            get { return customRegex; }
            set
            {
                customRegex = value; 
                OnPropertyChanged("CustomRegex");
            }

        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(6, "Override Display Mask", new[] { "Common Properties" })]
        [PropertyHiddenByValue("TextType", TextType.Custom, false)]
        public bool OverrideDisplayMask
        {
            get { return overrideDisplayMask; }
            set
            {
                overrideDisplayMask = value;
                OnPropertyChanged("OverrideDisplayMask");
                // ShowCustomDisplayMask also reads this flag, so it is notified along with it.
                OnPropertyChanged("ShowCustomDisplayMask");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(7, "Custom Display Mask", new[] { "Common Properties" })]
        [PropertyHiddenByValue("ShowCustomDisplayMask", true, false)]
        public string CustomDisplayMask
        {
            get { return customDisplayMask; }
            set
            {
                customDisplayMask = value; 
                OnPropertyChanged("CustomDisplayMask");
            }

        }

        //Properties
        [WritableValue]
        [PropertyClassification(8, "Static Input", new[] { "Common Properties" })]
        public override bool StaticInput
        {
            // The value is kept in this class's own staticinput field, not in the base member.
            get { return staticinput; }
            set
            {
                staticinput = value; 
                OnPropertyChanged("StaticInput");                
            }
        }

        [ PropertyHiddenByValue("StaticInput", true, false)]
        [WritableValue]
        [PropertyClassification(9, "Text", new[] { "Common Properties" })]
        public string Text
        {
            // A null DefaultValue reads as an empty string.
            get { return DefaultValue ?? string.Empty; }
            set
            {
                // While StaticInput is false, any written text is dropped and DefaultValue becomes
                // empty. For example, with StaticInput false, setting Text to "abc" still reads
                // back "". Set StaticInput to true first.
                if (!StaticInput)
                    DefaultValue = string.Empty;
                else
                    DefaultValue = value;

                OnPropertyChanged("Text");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyHidden]
        public override string DefaultValue
        {
            get { return base.DefaultValue; }
            // Null is turned into an empty string before it reaches the base, so the stored value
            // is never null through this setter.
            set { base.DefaultValue = value ?? string.Empty; }
        }

        [ClientOption]
        [PropertyClassification(10, "Maximum Length", new[]{ "Behavior" })]        
        [WritableValue]
        public int MaximumNumber
        {
            // A stored 0 reads as 65535. Setting 200 reads back 200. Negative values are stored
            // and returned unchanged.
            get { return (maximumNumber == 0) ? Maximum_Length : maximumNumber; }
            set
            {
                maximumNumber = value; 
                OnPropertyChanged("MaximumNumber");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(20, "Label Attributes", new[] { "View" })]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes LabelAttributes
        {
            // The result comes from GetLabelAttributes, which gets useFormFont and the stored
            // field, the field passed by reference.
            get { return this.GetLabelAttributes(useFormFont, ref labelAttributes); }
            set
            {
                labelAttributes = value;
                OnPropertyChanged("LabelAttributes");
            }
        }

        [WritableValue]
        [PropertyClassification(15, "Use Form Font", new[] { "View" })]
        public bool UseFormFont
        {
            get { return useFormFont; }
            set
            {
                // LabelAttributes is notified as well because its getter depends on useFormFont.
                this.ChangeProperty(ref useFormFont, value, new[] { "UseFormFont", "LabelAttributes" });
            }
        }

        string watermarkText = string.Empty;
        [WritableValue]
        [PropertyClassification(16, "Watermark", new[] { "View" })]
        [ClientOption]
        public string WatermarkText
        {
            get { return watermarkText; }
            set
            {
                watermarkText = value;
                OnPropertyChanged("WatermarkText");
            }
        }

        string cssClass;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass { get => cssClass; set { cssClass = value; OnPropertyChanged("CssClass"); } }

        [PropertyHidden]
        public bool ShowCustomDisplayMask
        {
            // This is read-only and has no backing field. It is true only when TextType is Custom
            // and OverrideDisplayMask is set.
            get { return TextType == TextType.Custom && OverrideDisplayMask; }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(101, "Raise Value Changed Event Only On Exit", new[] { "Behavior" })]
        public bool RaiseValueChangeEventOnlyOnExit { get; set; }
    }
}
