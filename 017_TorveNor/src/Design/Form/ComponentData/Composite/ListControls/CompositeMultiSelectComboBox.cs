/*
 * Describes a multi-select combo box form component with a fixed selection mode: GetOutputType
 * always reports MultipleSelect. The constructor sets its name and a default size of 200 by 75.
 * Two CSS class properties, for the button and the dropdown list, take their choices from
 * CssClassList and raise change notifications when set.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Form.ComponentData;
using TorveNor.Design.Properties;
using Welnotec.Components;
using System.Collections.Generic;

namespace TorveNor.Design.Form.ComponentData.Composite.ListControls
{
    public class CompositeMultiSelectComboBox : BaseCompositeListControl<object>
    {
        private string buttonCssClass;
        private string dropdownListCssClass;

        public CompositeMultiSelectComboBox()
        {
            this.RequestedWidth = 200d;
            this.RequestedHeight = 75d;
            this.ComponentName = "Multi Select ComboBox";
            this.defaultComponentName = "Multi Select ComboBox";
        }

        /// <summary>
        /// The mode is fixed here, so unlike the list box there is no OutputType property to edit.
        /// </summary>
        public override OutputSelectionType GetOutputType()
        {
            return OutputSelectionType.MultipleSelect;
        }

        /// <summary>
        /// Both class values stay null until chosen in the editor.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(2, "Button Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string ButtonCssClass
        {
            get
            {
                return this.buttonCssClass;
            }
            set
            {
                this.buttonCssClass = value;
                this.OnPropertyChanged(nameof(this.ButtonCssClass));
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(3, "DropDown List Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string DropdownListCssClass
        {
            get
            {
                return this.dropdownListCssClass;
            }
            set
            {
                this.dropdownListCssClass = value;
                this.OnPropertyChanged(nameof(this.DropdownListCssClass));
            }
        }
    }
}
