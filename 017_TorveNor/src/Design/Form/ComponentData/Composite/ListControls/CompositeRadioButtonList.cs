/*
 * Describes a radio button list form component that always reports SingleSelect as its output
 * type. On top of the shared list behaviour of the base class, it adds a horizontal-layout flag
 * and container and item CSS class settings. Each of these is sent to the client and raises a
 * change notification when set, while the base ControlCssClass is hidden from the property grid.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Form.ComponentData;
using TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased.ListField;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using Welnotec.Components;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace TorveNor.Design.Form.ComponentData.Composite.ListControls
{
    public class CompositeRadioButtonList : BaseCompositeListControl<object>
    {
        bool isHorizontal;
        string containerCssClass;
        string itemCssClass;

        public CompositeRadioButtonList()
        {
            this.ComponentName = "Radio Button List";
        }

        public override OutputSelectionType GetOutputType()
        {
            return OutputSelectionType.SingleSelect;
        }

        /// <summary>
        /// The change event uses the literal name "IsHorizontal", which has to be kept in step if
        /// the property is renamed.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(3, "Is Horizontal", "View")]
        public bool IsHorizontal
        {
            get
            {
                return this.isHorizontal;
            }
            set
            {
                this.isHorizontal = value;
                this.OnPropertyChanged("IsHorizontal");
            }
        }

        /// <summary>
        /// Hidden so that only the container and item classes below are edited for this control.
        /// </summary>
        [PropertyHidden]
        public override string ControlCssClass
        {
            get => base.ControlCssClass;
            set => base.ControlCssClass = value;
        }

        /// <summary>
        /// Choices come from CssClassList through the editor, which names that property by string.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(2, "Container Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string ContainerCssClass
        {
            get
            {
                return this.containerCssClass;
            }
            set
            {
                this.containerCssClass = value;
                this.OnPropertyChanged(nameof(this.ContainerCssClass));
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(3, "Item Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string ItemCssClass
        {
            get
            {
                return this.itemCssClass;
            }
            set
            {
                this.itemCssClass = value;
                this.OnPropertyChanged(nameof(this.ItemCssClass));
            }
        }
    }
}
