/*
 * Holds the design-time settings of a data grid's remove button: text, font, CSS class and
 * background color, sorted into Data, Common and View groups. TextFont is hidden while UseFormFont
 * is true, and that switch is also passed to the inherited GetLabelAttributes when the font is
 * read. BackgroundColor's visibility is tied to OverrideBackgroundColor. Changes are announced
 * through the inherited OnPropertyChanged and ChangeProperty.
 */
using System;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Utilities.validation.Rules;

namespace Welnotec.Components
{
    public class SilverDynamicDataGridRemoveButton : ContentBase<object>, IDataGridRemoveButton
    {
        #region TextFont

        bool useFormFont = false;
        bool isFontAttributesInitialized = false;
        NorbeTix.UI.Utilities.LabelAttributes buttonFontAttributes = null;

        [WritableValue]
        [PropertyClassification(20, "Button Font Attributes", new string[] { "Common" })]
        [PropertyHiddenByValue("UseFormFont", true)]
        public NorbeTix.UI.Utilities.LabelAttributes TextFont
        {
            get
            {
                // The inherited GetLabelAttributes produces the font from the form-font switch and
                // the stored attributes. The attributes are passed by ref, so that method may
                // assign the field.
                return GetLabelAttributes(useFormFont, ref buttonFontAttributes);
            }
            set
            {
                // Assigning null stores a fresh LabelAttributes instead, so the field is never
                // null after a set.
                if (value == null)
                    buttonFontAttributes = new NorbeTix.UI.Utilities.LabelAttributes();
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
                // Names TextFont as well, since both the visibility and the value of the font
                // depend on this switch.
                ChangeProperty(ref useFormFont, value, "UseFormFont", "TextFont");
            }
        }



        // button text
        string text;
        [WritableValue]
        [PropertyClassification(1, "Text", new string[] { "Data" })]
        [EmptyStringRule(BreakLevel.Fatal)]
        public string Text
        {
            get
            {
                // When no text is set, the inherited ComponentName becomes the text and is stored,
                // without a change notification.
                if (string.IsNullOrEmpty(text))
                    text = ComponentName;
                return text;
            }
            set
            {
                text = value; OnPropertyChanged("Text");
            }
        }

        string cssClass;
        /// <summary>
        /// The drop-down editor lists the values of a property named CssClassList.
        /// </summary>
        [WritableValue]
        [PropertyClassification(-5, "Css Class", new String[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList)]
        public string CssClass
        {
            get
            {
                return cssClass;
            }
            set
            {
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

        bool overrideBackgroundColor = false;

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
                // BackgroundColor is named as well because its visibility depends on this switch.
                ChangeProperty(ref overrideBackgroundColor, value, "OverrideBackgroundColor", "BackgroundColor");
            }
        }

        NorbeTix.UI.Utilities.DesignerColor backgroundColor = null;

        [WritableValue]
        [PropertyClassification(50, "Background Color", new string[] { "View" })]
        [PropertyHiddenByValue("OverrideBackgroundColor", (object)true, false)]
        public NorbeTix.UI.Utilities.DesignerColor BackgroundColor
        {
            get
            {
                return backgroundColor;
            }
            set
            {
                // Only its own name is passed, because nothing else depends on the color.
                ChangeProperty(ref backgroundColor, value, "BackgroundColor");
            }
        }

        #endregion
    }
}
