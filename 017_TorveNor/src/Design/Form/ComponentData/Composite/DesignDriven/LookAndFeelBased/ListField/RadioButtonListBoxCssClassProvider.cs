/*
 * CSS class settings for a radio button list. The container, each item and the selected item each
 * get a class picked from the CssClassList dropdown, and all three are sent to the client.
 */
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using Welnotec.Components;

namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased.ListField
{
    [Writable]
    [ClientOptionProvider]
    public class RadioButtonListBoxCssClassProvider : BaseLookAndFeelCssClassProvider
    {
        private string containerCssClass;
        private string itemCssClass;
        private string selectedItemCssClass;

        public RadioButtonListBoxCssClassProvider()
            : base()
        { }

        public RadioButtonListBoxCssClassProvider(string[] cssClassList)
            : base(cssClassList)
        { }

        [PropertyHidden]
        public override string ControlCssClass
        {
            // Passes straight through to the base; the override exists only to hide the general
            // control class from the property editor.
            get => base.ControlCssClass;
            set
            {
                base.ControlCssClass = value;
            }
        }

        /// <summary>
        /// Each of the three class setters stores the value and raises a change notification. None
        /// of them checks the value against the list.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(2, "Container Css Class", new String[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string ContainerCssClass
        {
            get { return containerCssClass; }
            set
            {
                containerCssClass = value;
                OnPropertyChanged(nameof(ContainerCssClass));
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(3, "Item Css Class", new String[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string ItemCssClass
        {
            get { return itemCssClass; }
            set
            {
                itemCssClass = value;
                OnPropertyChanged(nameof(ItemCssClass));
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(4, "Selected Item Css Class", new String[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string SelectedItemCssClass
        {
            get { return selectedItemCssClass; }
            set
            {
                selectedItemCssClass = value;
                OnPropertyChanged(nameof(SelectedItemCssClass));
            }
        }
    }
}
