/*
 * Holds the designer-editable settings of a button-style component: caption text, CSS class, font
 * and background colour, each exposed as a WritableValue property with a PropertyClassification
 * entry. Setters store the value and raise property-change notifications. The boolean switches
 * UseFormFont and OverrideBackgroundColor are named in the PropertyHiddenByValue attributes of
 * TextFont and BackgroundColor. Their setters also list those dependent properties in the names
 * they pass to ChangeProperty.
 */
using System.Linq;
using System.Drawing;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties.Types;
using TorveNor.Design.ConfigurationStorage.Documentation;
using NorbeTix.UI.Utilities;

namespace Welnotec.Components
{
    public class DataRepeaterAddButton : ContentBase<object>
    {
        private bool isFontAttributesInitialized;
        /// <summary>
        /// Font settings owned by this component; the getter passes this field by reference to
        /// GetLabelAttributes, so that call can read it or replace it.
        /// </summary>
        private LabelAttributes buttonFontAttributes;
        private string text;
        private string cssClass;

        [WritableValue]
        [PropertyClassification(20, "Button Font Attributes", new[] { "Common" })]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes TextFont
        {
            get
            {
                // The result depends on useFormFont, which is why the UseFormFont setter also
                // names TextFont when it reports a change.
                return GetLabelAttributes(useFormFont, ref buttonFontAttributes);
            }
            set
            {
                // A null assignment is replaced by a fresh LabelAttributes, so after any set the
                // field holds an instance rather than null.
                if (value == null)
                    buttonFontAttributes = new LabelAttributes();
                else
                    buttonFontAttributes = value;
                OnPropertyChanged("TextFont");
            }
        }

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
                ChangeProperty(ref this.useFormFont, value, new string[] { "UseFormFont", "TextFont" });
            }
        }
        private bool useFormFont = false;

        [WritableValue]
        [PropertyClassification(1, "Text", new[] { "Data" })]
        [TorveNor.Utilities.validation.Rules.EmptyStringRule]
        public string Text
        {
            get
            {
                // Falls back to ComponentName when no caption is stored, so an unset caption reads
                // as the component's name.
                return string.IsNullOrEmpty(text) ? this.ComponentName : this.text;
            }
            set
            {
                // Empty input stores the current ComponentName instead of an empty value; e.g.
                // with ComponentName "Button1", setting "" stores "Button1", and that text then
                // stays even if ComponentName later changes.
                this.text = string.IsNullOrEmpty(value) ? this.ComponentName : value;
                OnPropertyChanged("Text");
            }
        }

        [WritableValue]
        [PropertyClassification(-5, "Css Class", new[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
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

        [WritableValue]
        [PropertyClassification(45, "Override Background Color", new[] { "View" })]
        public bool OverrideBackgroundColor
        {
            get
            {
                return this.overrideBackgroundColor;
            }
            set
            {
                // BackgroundColor is listed too, since its visibility is tied to this switch
                // through PropertyHiddenByValue.
                ChangeProperty(ref this.overrideBackgroundColor, value, new string[] { "OverrideBackgroundColor", "BackgroundColor" });
            }
        }
        private bool overrideBackgroundColor = false;

        [WritableValue]
        [PropertyClassification(50, "Background Color", new[] { "View" })]
        [PropertyHiddenByValue("OverrideBackgroundColor", true, false)]
        public DesignerColor BackgroundColor
        {
            get
            {
                return this.backgroundColor;
            }
            set
            {
                ChangeProperty(ref this.backgroundColor, value, new string[] { "BackgroundColor" });
            }
        }
        /// <summary>
        /// Starts null and stays null until a colour is assigned through the BackgroundColor
        /// setter.
        /// </summary>
        private DesignerColor backgroundColor = null;
    }
}
