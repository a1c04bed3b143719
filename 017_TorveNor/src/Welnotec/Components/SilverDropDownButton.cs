using System;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage.Attributes;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Utilities;
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.Design.Form;

namespace Welnotec.Components
{
    public class SilverDropDownButton : ContentBase<object>, IComponentReplacement, IActionableFormComponent, ISilverFormOutcomePathProvider
    {
        private string[] items;
        private string textAtTop;
        private bool useFormFont;
        private LabelAttributes labelAttributes;
        private string labelCssClass;
        private string buttonCssClass;
        private string dropDownListCssClass;

        /// <summary>
        /// Constructor
        /// </summary>
        public SilverDropDownButton()
        {
            // Each new instance gets a fresh GUID id and a default size of 100 by 20.
            this.Initialize();
        }
        string[] IComponentReplacement.GetMergeProperties()
        {
            // An empty array means no properties are carried over when this component replaces
            // another.
            return new string[0];
        }
        private void Initialize()
        {            
            this.ComponentId = Guid.NewGuid().ToString();
            this.RequestedWidth = 100;
            this.RequestedHeight = 20;
        }
        /// <summary>
        /// The items listed in the dropdown content
        /// </summary>
        [ClientOption]
        [WritableValue]
        [OutcomePathNameValidation]
        [PropertyClassification(1, "Outcome Names","Data")]
        public string[] Items
        {
            get { return this.items; }
            set { this.items = value; OnPropertyChanged("Items"); }
        }

        /// <summary>
        /// Text at the top of the items it the drop down
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(2, "Specify Text At Top", "Data")]
        public string TextAtTop
        {
            get { return this.textAtTop; }
            set { this.textAtTop = value; OnPropertyChanged("TextAtTop"); }
        }

        /// <summary>
        /// This property Determines if the component will have in it's own label attributes, or it will use the form level settings.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(20, "Label Attributes", "View")]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes LabelAttributes
        {
            get
            {
                // GetLabelAttributes is passed the field by reference and may fill or replace it
                // depending on useFormFont.
                return this.GetLabelAttributes(this.useFormFont, ref this.labelAttributes);
            }
            set
            {
                this.labelAttributes = value;
                this.OnPropertyChanged("LabelAttributes");
            }
        }

        /// <summary>
        /// This property Determines if the components label, combo box etc should be the font on the form level
        /// </summary>
        [WritableValue]
        [PropertyClassification(15, "Use Form Font", "View")]
        public bool UseFormFont
        {
            get { return this.useFormFont; }
            // ChangeProperty also raises LabelAttributes, because that property's visibility and
            // value depend on UseFormFont.
            set { this.ChangeProperty(ref this.useFormFont, value, "UseFormFont", "LabelAttributes"); }
        }

        /// <summary>
        /// Each item becomes a possible form outcome; a null list yields no outcomes instead of
        /// null.
        /// </summary>
        public string[] PossibleOutcomeNames => Items ?? new string[0];

        /// <summary>
        /// This property Sets the label css style name to be applied to this component
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Label Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string LabelCssClass
        {
            get { return this.labelCssClass; }
            set { this.labelCssClass = value; OnPropertyChanged("LabelCssClass"); }
        }

        /// <summary>
        /// This property Sets the button css style name to be applied to this component
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Button Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string ButtonCssClass
        {
            get { return this.buttonCssClass; }
            set { this.buttonCssClass = value; OnPropertyChanged("ButtonCssClass"); }
        }

        /// <summary>
        /// This property Sets the drop down list css style name to be applied to this component
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "DropDownList Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string DropDownListCssClass
        {
            get { return this.dropDownListCssClass; }
            set { this.dropDownListCssClass = value; OnPropertyChanged("DropDownListCssClass"); }
        }
    }
}
