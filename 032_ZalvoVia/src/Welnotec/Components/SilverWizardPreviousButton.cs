/*
 * Sealed wizard "previous" button, holding a caption kept in ComponentName, a CSS class, and font
 * and background settings stored by the designer. Each of the font and colour values has a flag
 * that controls its visibility in the grid. ChangeProperty receives those dependent names so both
 * properties are notified together.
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
    [WritableAttribute]
    public sealed class SilverWizardPreviousButton : ContentBase<object>
    {
        LabelAttributes buttonFontAttributes;
        string cssClass;

        [WritableValue]
        [PropertyClassification(20, "Button Font Attributes", new string[] { "View" })]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes TextFont
        {
            get
            {
                // GetLabelAttributes gets the form-font flag and the field by ref, so it can
                // choose the result and assign the stored attributes.
                return GetLabelAttributes(useFormFont, ref buttonFontAttributes);
            }
            set
            {
                // Null becomes new LabelAttributes, keeping the field non-null after any set.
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
                // Passes TextFont too, because the font's visibility and getter depend on
                // useFormFont.
                this.ChangeProperty(ref useFormFont, value, "UseFormFont", "TextFont");
            }
        }


        [WritableValue]
        [PropertyClassification(1, "Text", new string[] { "Data" })]
        [EmptyStringRule]
        public string Text
        {
            get
            {
                return ComponentName;
            }
            set
            {
                // The caption is ComponentName itself; editing it renames the component.
                ComponentName = value;
            }
        }

        bool useFormFont = false;

        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get { return cssClass; }
            set {
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

        bool overrideBackgroundColor = false;
        /// <summary>
        /// Null until a colour is chosen.
        /// </summary>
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
                // BackgroundColor is named so its visibility, which follows this flag, is
                // refreshed with it.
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
