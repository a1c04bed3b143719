/*
 * Extends FolderDataSilverPart, with its data name, delete flag and read-only flag, by adding
 * three separate CSS classes: one for a text box, one for a button and one for a calendar. Each
 * class is picked from the same CSS class dropdown, and each raises OnPropertyChanged with its own
 * name.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace Welnotec.Components.Page.FolderData
{
    public class FolderDataDateTimePart : FolderDataSilverPart
    {
        private string textBoxCssClass;
        private string buttonCssClass;
        private string calendarCssClass;

        /// <summary>
        /// The name passed to OnPropertyChanged is written by hand in each of the three setters. It
        /// must be kept in step if a property is renamed.
        /// </summary>
        [WritableValue]
        [PropertyClassification(-5, "TextBox Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList)]
        public string TextBoxCssClass
        {
            get { return textBoxCssClass; }
            set
            {
                textBoxCssClass = value;
                OnPropertyChanged("TextBoxCssClass");
            }
        }

        [WritableValue]
        [PropertyClassification(-5, "Button Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList)]
        public string ButtonCssClass
        {
            get { return buttonCssClass; }
            set
            {
                buttonCssClass = value;
                OnPropertyChanged("ButtonCssClass");
            }
        }

        [WritableValue]
        [PropertyClassification(-5, "Calendar Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList)]
        public string CalendarCssClass
        {
            get { return calendarCssClass; }
            set
            {
                calendarCssClass = value;
                OnPropertyChanged("CalendarCssClass");
            }
        }
    }
}
