/*
 * Sealed wizard "next" button whose caption has its own field, while the done text and the outcome
 * name both live in ComponentName. As an ISilverFormOutcomePathProvider, it reports at most one
 * outcome: the current OutcomePathName. Font and background colour follow the same flag-plus-value
 * pattern, with the value's visibility in the grid tied to its flag. ChangeProperty also receives
 * the names of dependent properties.
 */
using NorbeTix.UI.Utilities;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.Form;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor;
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Utilities.validation.Rules;
using NorbeTix.UI.Forms;

namespace Welnotec.Components
{
    /// <summary>
    /// Sealed, so the outcome and caption rules below cannot be overridden.
    /// </summary>
    [WritableAttribute]
    public sealed class SilverWizardNextButton : ContentBase<object>, ISilverFormOutcomePathProvider
    {
        LabelAttributes buttonFontAttributes;
        string cssClass;
        [ClientOption()]
        [WritableValue]
        [PropertyClassification(1, "Text", new string[] { "Data" })]
        [EmptyStringRule]
        public string NextCaption
        {
            get
            {
                return nextCaption;
            }
            set
            {
                // Unlike the done text, the caption is kept apart from ComponentName, so changing
                // it leaves the outcome name alone.
                this.ChangeProperty(ref nextCaption, value, "NextCaption");
            }
        }

        [ClientOption()]
        [WritableValue]
        [PropertyClassification(1, "Done Text", new string[] { "Data" })]
        [EmptyStringRule]
        public string DoneText
        {
            get
            {
                // DoneText and OutcomePathName read and write the same ComponentName, so setting
                // one changes the other and the component's name.
                return ComponentName;
            }
            set
            {
                ComponentName = value;
            }
        }

        [WritableValue]
        [PropertyClassification(20, "Button Font Attributes", new string[] { "View" })]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes TextFont
        {
            get
            {
                // The form-font flag and the field by ref go to GetLabelAttributes, which decides
                // the result and may assign the field.
                return GetLabelAttributes(useFormFont, ref buttonFontAttributes);
            }
            set
            {
                // Null is turned into a new LabelAttributes, so the stored font is not null after
                // a set.
                if (value == null)
                    buttonFontAttributes = new LabelAttributes();
                else
                    buttonFontAttributes = value;
                OnPropertyChanged("TextFont");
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
                // TextFont is named as well, since its visibility and value depend on this flag.
                this.ChangeProperty(ref useFormFont, value, "UseFormFont", "TextFont");
            }
        }
        [ClientOption()]
        [WritableValue]
        [OutcomePathNameValidation]
        [PropertyClassification(1, "Outcome Name", new string[] { "Data" })]
        public string OutcomePathName
        {
            get
            {
                return ComponentName;
            }
            set
            {
                // Writes ComponentName, the same value as DoneText.
                ComponentName = value;
            }
        }

        public string[] PossibleOutcomeNames
        {
            get
            {
                // A null or empty name yields no outcomes; otherwise one. For example, "Finish"
                // gives {"Finish"}.
                if (string.IsNullOrEmpty(OutcomePathName))
                    return new string[0];
                return new string[] { OutcomePathName };
            }
        }

        bool useFormFont = false;
        /// <summary>
        /// Default caption until the designer sets another.
        /// </summary>
        string nextCaption = "Next";

        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

        bool overrideBackgroundColor = false;
        DesignerColor backgroundColor = null;

        [WritableValue]
        [PropertyClassification(45, "Override Background Color", new string[] { "View" })]
        public bool OverrideBackgroundColor
        {
            get
            {
                return overrideBackgroundColor;
            }
            set
            {
                // BackgroundColor is named because its visibility follows this flag.
                this.ChangeProperty(ref overrideBackgroundColor, value, "OverrideBackgroundColor", "BackgroundColor");
            }
        }

        [WritableValue]
        [PropertyClassification(50, "Background Color", new string[] { "View" })]
        [PropertyHiddenByValue("OverrideBackgroundColor", true, false)]
        public DesignerColor BackgroundColor
        {
            get
            {
                return backgroundColor;
            }
            set
            {
                this.ChangeProperty(ref backgroundColor, value, "BackgroundColor");
            }
        }
    }
}
