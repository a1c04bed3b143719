/*
 * Defines a multi-select checkbox list component built on ListBase<object>, with designer-set
 * properties for borders, background, fonts, layout and CSS classes. Most setters store the value
 * and call OnPropertyChanged with the property name. UseFormFont instead goes through
 * ChangeProperty and also names LabelAttributes, because the LabelAttributes getter depends on it.
 * Read maps an older key onto SelectedItemDataName after the base has loaded. GetOutputType
 * reports the list as multiple-select.
 */
using Welnotec.Components;
using TorveNor.ServiceLayer;
using System;
using NorbeTix.UI.Utilities;
using TorveNor.Design.Properties;
using TorveNor;
using TorveNor.Design.ConfigurationStorage;
using System.ComponentModel;
using System.Web.UI;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace Welnotec.Components
{
    public class SilverCheckBoxList : ListBase<object>
    {
        private LabelAttributes labelAttributes;
        private bool useFormFont = false;
        private bool showToggleButtons = true;
        private bool transparentBackground = false;
        /// <summary>
        /// Starts as true, so a new list has no border until NoBorder is cleared.
        /// </summary>
        private bool noBorder = true;
        /// <summary>
        /// Defaults to 1; its attribute ties its visibility to NoBorder.
        /// </summary>
        private double borderThicknessValue = 1;

        public override void Read(ReadStream stream)
        {
            // The base loads first, so when the older key is present its value overwrites whatever
            // SelectedItemDataName base.Read produced.
            base.Read(stream);
            // Only stored data that still uses the plural key name takes this path; otherwise the
            // base value stands.
            if (stream.ContainsValue("SelectedItemsDataName"))
            {
                this.SelectedItemDataName = stream.GetValue<string>("SelectedItemsDataName");
            }
        }

        [PropertyHidden]
        [Obsolete("Please use ListBase<T>.SelectedItemDataName instead.")]
        public string SelectedItemsDataName { get { return this.SelectedItemDataName; } set { this.SelectedItemDataName = value; } }

        [PropertyClassification(0, "Transparent", new string[] { ToolboxConstants.TabView, ToolboxConstants.TabBackground })]
        [WritableValue]
        public bool TransparentBackground
        {
            get { return transparentBackground; }
            set { transparentBackground = value; base.OnPropertyChanged("TransparentBackground"); }
        }

        [PropertyClassification(1, "No Border", new string[] { ToolboxConstants.TabView, ToolboxConstants.TabBorder })]
        [WritableValue]
        public bool NoBorder
        {
            get { return noBorder; }
            set { noBorder = value; base.OnPropertyChanged("NoBorder"); }
        }

        [PropertyClassification(2, "Border Thickness", new string[] { ToolboxConstants.TabView, ToolboxConstants.TabBorder })]
        [PropertyHiddenByValue("NoBorder", true, true)]
        [WritableValue]
        public double BorderThicknessValue
        {
            get { return borderThicknessValue; }
            set { borderThicknessValue = value; base.OnPropertyChanged("BorderThicknessValue"); }
        }

        [WritableValue]
        [PropertyClassification(20, "Label Attributes", new string[] { ToolboxConstants.TabView })]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        [ClientOption]
        public LabelAttributes LabelAttributes
        {
            // GetLabelAttributes receives useFormFont and the field by ref, so which attributes
            // come back depends on that flag, and the field may be assigned there.
            get { return GetLabelAttributes(useFormFont, ref labelAttributes); }
            // Stores the value exactly as given, null included, and then raises the change for
            // LabelAttributes.
            set { labelAttributes = value; OnPropertyChanged("LabelAttributes"); }
        }

        [WritableValue]
        [PropertyClassification(15, "Use Form Font", new string[] { ToolboxConstants.TabView })]
        public bool UseFormFont
        {
            get { return useFormFont; }
            // LabelAttributes is named alongside UseFormFont so that the dependent font property
            // is notified too.
            set { this.ChangeProperty(ref useFormFont, value, "UseFormFont", "LabelAttributes"); }
        }

        [WritableValue]
        [PropertyClassification(16, "Show Toggle Buttons In Mobile Portal", new string[] { ToolboxConstants.TabView })]
        [ClientOption]
        public bool ShowToggleButtons
        {
            get { return showToggleButtons; }
            set { showToggleButtons = value; OnPropertyChanged("ShowToggleButtons"); }
        }

        private bool showSearchBox = false;
        [WritableValue]
        [PropertyClassification(16, "Show Search Box", new string[] { ToolboxConstants.TabView })]
        [ClientOption]
        public bool ShowSearchBox
        {
            get { return showSearchBox; }
            set { showSearchBox = value; OnPropertyChanged("ShowSearchBox"); }
        }

        private bool isHorizontal;
        [WritableValue]
        [PropertyClassification(16, "Is Horizontal", new string[] { ToolboxConstants.TabView })]
        [ClientOption]
        public bool IsHorizontal
        {
            get { return isHorizontal; }
            set { isHorizontal = value; OnPropertyChanged("IsHorizontal"); }
        }

        /// <summary>
        /// Backs ContainerCssClass despite its field name.
        /// </summary>
        private string checkBoxCssClass;
        [WritableValue]
        [PropertyClassification(-5, "Container Css Class", new string[] { ToolboxConstants.TabView })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string ContainerCssClass
        {
            get { return checkBoxCssClass; }
            set { checkBoxCssClass = value; OnPropertyChanged("ContainerCssClass"); }
        }

        private string itemTextCssClass;
        [WritableValue]
        [PropertyClassification(-5, "Item Text Css Class", new string[] { ToolboxConstants.TabView })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        [ClientOption]
        public string ItemTextCssClass
        {
            get { return itemTextCssClass; }
            set { itemTextCssClass = value; OnPropertyChanged("ItemTextCssClass"); }
        }

        /// <summary>
        /// Multiple items can be selected at once, which sets this list apart from single-choice
        /// lists that share the same base.
        /// </summary>
        public override OutputSelectionType GetOutputType() { return OutputSelectionType.MultipleSelect; }
    }
}
