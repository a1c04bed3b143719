namespace NorbeTix.UI.Controls {
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Panel which contains content and can show it drop down by button click
    /// </summary>
    public class EventsFilterDropDownPanel : ContentControl {

        /// <summary>
        /// Initializes a new instance of the <see cref="EventsFilterDropDownPanel"/> class.
        /// </summary>
        public EventsFilterDropDownPanel() {
            // it is better to call it explicitely
            NorbeTix.UI.Themes.ThemeManager.SetStyleKey(this, "EventsFilterDropDownPanel");
        }
        
    }
}
