/*
 * Holds three CSS class names for a list box: the container, each item and the selected item. Each
 * one is an independent string property whose setter stores the value and then raises a change
 * notification under that property's own name. The inherited control class is kept but hidden from
 * the property grid. Both constructors only forward to the base class, and the optional class list
 * goes to the base.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased.ListField
{
    [Writable]
    [Welnotec.Components.ClientOptionProvider]
    public class ListBoxCssClassProvider : BaseLookAndFeelCssClassProvider
    {
        private string containerCssClass;
        private string itemCssClass;
        private string selectedItemCssClass;

        public ListBoxCssClassProvider()
        {            
        }

        /// <summary>
        /// The class list is handed straight to the base class. This class keeps no copy of it.
        /// </summary>
        public ListBoxCssClassProvider(string[] cssClassList)
            : base(cssClassList)
        {
        }

        /// <summary>
        /// Overridden only so the attribute can hide it from the property grid. Reads and writes
        /// still go entirely through the base property.
        /// </summary>
        [PropertyHidden]
        public override string ControlCssClass
        {
            get
            {
                return base.ControlCssClass;
            }
            set
            {
                base.ControlCssClass = value;
            }
        }

        /// <summary>
        /// The classification numbers 2, 3 and 4 order the three class properties within the "View"
        /// group. Each dropdown editor points at CssClassList as its list of choices.
        /// </summary>
        [Welnotec.Components.ClientOption]
        [WritableValue]
        [TorveNor.Design.Properties.PropertyClassification(2, "Container Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string ContainerCssClass
        {
            get { return containerCssClass; }
            set
            {
                containerCssClass = value;
                // The notification string must match the property name exactly, or listeners bound
                // to ContainerCssClass will not refresh.
                OnPropertyChanged("ContainerCssClass");
            }
        }

        [Welnotec.Components.ClientOption]
        [WritableValue]
        [TorveNor.Design.Properties.PropertyClassification(3, "Item Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string ItemCssClass
        {
            get { return itemCssClass; }
            set 
            {
                itemCssClass = value;
                OnPropertyChanged("ItemCssClass");
            }
        }

        [Welnotec.Components.ClientOption]
        [WritableValue]
        [TorveNor.Design.Properties.PropertyClassification(4, "Selected Item Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string SelectedItemCssClass
        {
            get { return selectedItemCssClass; }
            set
            {
                selectedItemCssClass = value;
                OnPropertyChanged("SelectedItemCssClass");
            }
        }
    }
}
