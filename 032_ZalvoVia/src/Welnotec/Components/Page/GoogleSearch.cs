/*
 * Stores the settings for a search part: CSS classes for its text box and button, and whether to
 * search the internet. Every setter writes its backing field first and then raises a change
 * notification named after the property, so code reacting to the notification sees the new value.
 */
using System;
using TorveNor.Utilities.validation.Rules;
using NorbeTix.UI.Controls;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;

namespace Welnotec.Components.Page
{
    public class GoogleSearch : SilverPart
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
        /// Private here, so SearchInternet is the only way to change the flag, and every change
        /// goes through the notification.
        /// </summary>
        private bool searchInternet = false;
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
                // Raised after the store with no comparison of old and new values, so writing
                // false over false still notifies.
                base.OnPropertyChanged("SearchInternet");
            }
        }
    }
}
