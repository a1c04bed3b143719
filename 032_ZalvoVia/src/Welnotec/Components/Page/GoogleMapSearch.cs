/*
 * Holds configurable settings for a search part: CSS classes for its text box and button, and a
 * flag for searching the internet. Each of the three property setters stores the new value in its
 * backing field and then raises a change notification carrying the property's name, so the stored
 * value is already current when listeners run. Both CSS class editors point at the list named
 * CssClassList.
 */
using System;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities.validation.Rules;
using NorbeTix.UI.Controls;
using TorveNor.Design.Page;

namespace Welnotec.Components.Page
{
    public class GoogleMapSearch : SilverPart
    {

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
                // The name string must match the property name exactly; if the property is renamed
                // and this literal is not, listeners keyed on the name will not match.
                this.OnPropertyChanged("TextBoxCssClass");

            }
        }

        private String buttonCssClass;
        [WritableValue]
        [PropertyClassificationAttribute(-5, "Button Css Class", "View", "Css Classes")]
        [SelectStringEditorAttribute("CssClassList", SelectStringEditorType.DropdownList, true)]
        public String ButtonCssClass
        {
            get { return buttonCssClass; }
            set
            {
                buttonCssClass = value;
                this.OnPropertyChanged("ButtonCssClass");

            }
        }

        /// <summary>
        /// Public backing field for SearchInternet, false until set; a write straight to this field
        /// skips the notification the setter raises.
        /// </summary>
        public bool searchInternet = false;
        [WritableValue]
        [PropertyClassification(0, "Search Internet", "Label")]
        public bool SearchInternet
        {
            get
            {
                return this.searchInternet;
            }
            set
            {
                this.searchInternet = value;
                base.OnPropertyChanged("SearchInternet");
            }
        }
    }
}
