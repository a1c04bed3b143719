/*
 * Holds the designer settings of a compact tags form component: label width and attributes, a
 * form-font switch, a restriction of tags to a chosen class type, five CSS classes for its pieces,
 * and a requested height that defaults to 24. LabelAttributes and UseFormFont work together: the
 * attributes getter goes through GetLabelAttributes using the font flag, and changing the flag
 * goes through ChangeProperty with both property names. The other setters store the value and
 * raise OnPropertyChanged.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Utilities;

namespace Welnotec.Components.Page.Tagging
{
    public class CompactTagsPart : SilverFormComponentBase
    {
        private double labelWidth;
        private bool useFormFont = false;
        private LabelAttributes labelAttributes;
        private bool restrictedTagsOnly;
        private string restrictByType;
        private string controlCssClass;
        private string textBoxCssClass;
        private string buttonCssClass;
        private string dropDownListCssClass;
        private string textCssClass;

        [WritableValue]
        [PropertyClassification(20, "Label Attributes", "Label")]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes LabelAttributes
        {
            get
            {
                // The field is passed by ref, so GetLabelAttributes can both read and replace it.
                // What comes back depends on useFormFont as well as on the stored attributes.
                return this.GetLabelAttributes(this.useFormFont, ref  this.labelAttributes);
            }
            set
            {
                // A null assignment stores a fresh LabelAttributes instead, so the field is not
                // null after any set.
                if (value == null)
                    this.labelAttributes = new LabelAttributes();
                else
                    this.labelAttributes = value;
                OnPropertyChanged("LabelAttributes");
            }

        }

        [WritableValue]
        [PropertyClassification(15, "Use Form Font", "View")]
        public bool UseFormFont
        {
            get
            {
                return this.useFormFont;
            }
            set
            {
                // ChangeProperty is given "LabelAttributes" as well as "UseFormFont" because the
                // LabelAttributes getter reads this flag.
                this.ChangeProperty(ref this.useFormFont, value, "UseFormFont", "LabelAttributes");
            }
        }

        [PropertyClassification(1, "Label width", "Label")]
        [WritableValue]
        public double LabelWidth
        {
            get { return labelWidth; }
            set
            {
                // Setting an equal width returns without notifying. The comparison uses ==, and
                // NaN never equals itself, so assigning NaN raises OnPropertyChanged every time.
                if (LabelWidth == value)
                    return;
                labelWidth = value;
                OnPropertyChanged("LabelWidth");
            }
        }

        [PropertyClassification(1, "Restrict Tags", "Restricted Tags Only")]
        [WritableValue]
        public bool RestrictedTagsOnly
        {
            get
            {
                return restrictedTagsOnly;
            }
            set
            {
                restrictedTagsOnly = value;
                OnPropertyChanged("RestrictedTagsOnly");
            }
        }

        /// <summary>
        /// Tied by PropertyHiddenByValue to RestrictedTagsOnly with the value true and the flag
        /// false. The chosen type is kept as a string even while the restriction is off.
        /// </summary>
        [PropertyHiddenByValue("RestrictedTagsOnly", true, false)]
        [PropertyClassification(1, "Restrict Tags", "Restricted Tags Only")]
        [TypePickerEditor(TypePick.Class)]
        [WritableValue]
        public string RestrictByType
        {
            get
            {
                return restrictByType;
            }
            set
            {
                restrictByType = value;
                OnPropertyChanged("RestrictByType");
            }
        }

        /// <summary>
        /// ControlCssClass is at order -6, one ahead of the other four CSS classes at -5, in the
        /// same "View" and "Css Classes" grouping.
        /// </summary>
        [WritableValue]
        [PropertyClassification(-6, "Control Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList)]
        public string ControlCssClass
        {
            get { return controlCssClass; }
            set
            {
                controlCssClass = value;
                OnPropertyChanged("ControlCssClass");
            }
        }

        [WritableValue]
        [PropertyClassification(-5, "TextBox Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList)]
        public string TextBoxCssClass
        {
            get { return textBoxCssClass; }
            set
            {
                textBoxCssClass = value;
                OnPropertyChanged("TextBoxCssClass");
            }
        }

        [WritableValue]
        [PropertyClassification(-5, "Button Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList)]
        public string ButtonCssClass
        {
            get { return buttonCssClass; }
            set
            {
                buttonCssClass = value;
                OnPropertyChanged("ButtonCssClass");
            }
        }

        [WritableValue]
        [PropertyClassification(-5, "DropDownList Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList)]
        public string DropDownListCssClass
        {
            get { return dropDownListCssClass; }
            set
            {
                dropDownListCssClass = value;
                OnPropertyChanged("DropDownListCssClass");
            }
        }

        [WritableValue]
        [PropertyClassification(-5, "Text Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList)]
        public string TextCssClass
        {
            get { return textCssClass; }
            set
            {
                textCssClass = value;
                OnPropertyChanged("TextCssClass");
            }
        }

        public override double RequestedHeight
        {
            get
            {
                // A NaN or negative base height is replaced by 24 and written to the base before
                // it is returned. Example: a stored -3 reads as 24 and stays 24, while a stored 0
                // is kept, since only values below 0 are replaced.
                if (double.IsNaN(base.RequestedHeight) || base.RequestedHeight < 0.0)
                    base.RequestedHeight = 24.0;
                return base.RequestedHeight;
            }
        }
    }
}
