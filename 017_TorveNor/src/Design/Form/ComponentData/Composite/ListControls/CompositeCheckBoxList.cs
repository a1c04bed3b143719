/*
 * A design-time check box list component whose output is multiple selection. It adds three
 * options: a horizontal layout flag, a container CSS class and a per-item CSS class. Each setter
 * stores the value, then raises OnPropertyChanged with that property's own name. The inherited
 * ControlCssClass is re-declared only to hide it.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Form.ComponentData.Composite.ListControls
{
    /// <summary>
    /// The object type argument leaves list item values untyped in the shared list-control base.
    /// </summary>
    public class CompositeCheckBoxList : BaseCompositeListControl<object>
    {
        public CompositeCheckBoxList()
        {
            // Both the current and the default name start as the same display text.
            this.ComponentName = "CheckBox List";
            this.defaultComponentName = "CheckBox List";
        }

        /// <summary>
        /// MultipleSelect marks this list as one that can return several chosen items, unlike the
        /// combo box's SingleSelect.
        /// </summary>
        public override TorveNor.Design.Properties.OutputSelectionType GetOutputType()
        {
            return TorveNor.Design.Properties.OutputSelectionType.MultipleSelect;
        }

        private bool isHorizontal;
        /// <summary>
        /// The string passed to OnPropertyChanged names this property and must be kept in step if
        /// the property is renamed.
        /// </summary>
        [WritableValue]
        [PropertyClassification(16, "Is Horizontal", new string[] { "View" })]
        [Welnotec.Components.ClientOption]
        public bool IsHorizontal
        {
            get => this.isHorizontal;
            set
            {
                this.isHorizontal = value;
                OnPropertyChanged("IsHorizontal");
            }
        }

        /// <summary>
        /// This override exists only to carry PropertyHidden, and both accessors pass straight to
        /// base, so the stored class is unchanged.
        /// </summary>
        [PropertyHidden]
        public override string ControlCssClass
        {
            get => base.ControlCssClass;
            set => base.ControlCssClass = value;
        }

        private string containerCssClass;
        /// <summary>
        /// The dropdown editor draws its choices from the list named CssClassList, the same source
        /// as ItemCssClass.
        /// </summary>
        [Welnotec.Components.ClientOption]
        [WritableValue]
        [PropertyClassification(2, "Container Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string ContainerCssClass
        {
            get => this.containerCssClass;
            set
            {
                this.containerCssClass = value;
                OnPropertyChanged("ContainerCssClass");
            }
        }

        private string itemCssClass;
        [Welnotec.Components.ClientOption]
        [WritableValue]
        [PropertyClassification(3, "Item Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string ItemCssClass
        {
            get => this.itemCssClass;
            set
            {
                this.itemCssClass = value;
                OnPropertyChanged("ItemCssClass");
            }
        }
    }
}
