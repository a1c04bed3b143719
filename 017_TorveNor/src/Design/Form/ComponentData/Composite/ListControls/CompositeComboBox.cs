/*
 * A design-time combo box component whose output is a single selection. The constructor gives it a
 * default 200 by 75 size and a name. It adds two CSS class options, one for the button and one for
 * the drop-down list, whose setters store the value and then raise OnPropertyChanged with the
 * property's name.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using Welnotec.Components;

namespace TorveNor.Design.Form.ComponentData.Composite.ListControls
{
    public class CompositeComboBox : BaseCompositeListControl<object>
    {
        public CompositeComboBox()
        {
            // These sizes are only starting values. They are set on each new instance and can be
            // changed later through the sizing properties.
            this.RequestedWidth = 200;
            this.RequestedHeight = 75;
            this.ComponentName = "ComboBox";
            this.defaultComponentName = "ComboBox";
        }
        public override OutputSelectionType GetOutputType()
        {
            // SingleSelect means one chosen item is returned, while the check box list returns
            // MultipleSelect.
            return OutputSelectionType.SingleSelect;
        }

        private string buttonCssClass;
        /// <summary>
        /// Choices come from the CssClassList source, and the string raised on change must match
        /// the property name.
        /// </summary>
        [Welnotec.Components.ClientOption]
        [WritableValue]
        [PropertyClassification(2, "Button Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string ButtonCssClass
        {
            get => this.buttonCssClass;
            set
            {
                this.buttonCssClass = value;
                OnPropertyChanged("ButtonCssClass");
            }
        }

        private string dropdownListCssClass;
        /// <summary>
        /// This is styled apart from ButtonCssClass and is raised under its own name,
        /// DropdownListCssClass.
        /// </summary>
        [Welnotec.Components.ClientOption]
        [WritableValue]
        [PropertyClassification(3, "DropDown List Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string DropdownListCssClass
        {
            get => this.dropdownListCssClass;
            set
            {
                this.dropdownListCssClass = value;
                OnPropertyChanged("DropdownListCssClass");
            }
        }
    }
}
