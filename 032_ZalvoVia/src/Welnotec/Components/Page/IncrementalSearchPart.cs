/*
 * Holds settings for an incremental search part: which types to search, whether descriptions
 * appear in results, CSS classes for its drop-down list and text box, and a component name. The
 * Type selection is offered from the strings in AllTypes and is tied to the SearchAllTypes flag
 * through the hidden-by-value attribute. Properties with explicit setters store their field and
 * then raise a change notification named after themselves, while the auto-properties
 * ShowDescription and AllTypes raise none.
 */
using System;
using TorveNor.Utilities.validation.Rules;
using NorbeTix.UI.Controls;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;

namespace Welnotec.Components.Page
{
    public class IncrementalSearchPart : SilverPart
    {
        /// <summary>
        /// Backed by the field declared further down. The array reference is stored as given, so a
        /// caller that later edits that same array also changes this part's selection.
        /// </summary>
        [WritableValue]
        [PropertyHiddenByValue("SearchAllTypes", true, true)]
        [StringList("AllTypes")]
        [PropertyClassification(3, "Select Type", "Search Configuration")]
        public string[] Type
        {
            get
            {
                return this.type;
            }
            set
            {
                this.type = value;
                base.OnPropertyChanged("Type");
            }
        }

        [WritableValue]
        [PropertyClassification(0, "Search Description in result", "Search Configuration")]
        public bool ShowDescription { get; set; }

        /// <summary>
        /// Marked hidden and never notified; it supplies the entries that Type is chosen from, as
        /// named by the StringList attribute on Type.
        /// </summary>
        [PropertyHidden]
        public string[] AllTypes { get; set; }

        private string[] type;

        private String dropDownListCssClass;
        [WritableValue]
        [PropertyClassificationAttribute(-5, "DropDownList Css Class", "View", "Css Classes")]
        [SelectStringEditorAttribute("CssClassList", SelectStringEditorType.DropdownList, true)]
        public String DropDownListCssClass
        {
            get { return dropDownListCssClass; }
            set
            {
                dropDownListCssClass = value;
                this.OnPropertyChanged("DropDownListCssClass");

            }
        }

        private String textBoxCssClass;
        [WritableValue]
        [PropertyClassificationAttribute(-5, "TextBox Css Class", "View", "Css Classes")]
        [SelectStringEditorAttribute("CssClassList", SelectStringEditorType.DropdownList, true)]
        public String TextBoxCssClass
        {
            get { return textBoxCssClass; }
            set
            {
                textBoxCssClass = value;
                this.OnPropertyChanged("TextBoxCssClass");

            }
        }

        /// <summary>
        /// Public backing field that starts null; the empty-string rule sits on ComponentName, and
        /// a write straight to this field skips the setter's notification.
        /// </summary>
        public string componentName = null;
        [PropertyClassification(0, "Name", "Common")]
        [EmptyStringRule]
        [WritableValue]
        public string ComponentName
        {
            get
            {
                return this.componentName;
            }
            set
            {
                this.componentName = value;
                base.OnPropertyChanged("ComponentName");
            }
        }

        /// <summary>
        /// Public backing field for SearchAllTypes, false until set.
        /// </summary>
        public bool searchAllTypes = false;
        [WritableValue]
        [PropertyClassificationAttribute(1, "Search in All Types", "Search Configuration")]
        public bool SearchAllTypes
        {
            get
            {
                return this.searchAllTypes;
            }
            set
            {
                this.searchAllTypes = value;
                base.OnPropertyChanged("SearchAllTypes");
            }
        }
    }
}
