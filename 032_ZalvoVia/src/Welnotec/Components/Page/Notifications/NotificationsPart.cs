/*
 * Designer-configurable settings for a notifications page part: a list of notification types to
 * exclude and a CSS class. Both are marked as writable values. Each setter raises a
 * property-change notification every time it runs, even when the new value equals the old one.
 */
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using NorbeTix.UI.Controls;

namespace Welnotec.Components.Page.Notifications
{
    public class NotificationsPart : SilverPart
    {
        /// <summary>
        /// Null until first assigned, and null again if null is assigned. The getter hides this
        /// from callers.
        /// </summary>
        private string[] excludeTypes;

        [WritableValue]
        [StringListAttribute("AllNotificationTypes")]
        [PropertyClassification(new[] { "Notifications Settings" }, "Exclude Notification Types", 0)]
        public string[] ExcludeNotificationTypes
        {
            // Never returns null. An unset or null list reads as a new empty array, so callers can
            // enumerate it without checking.
            get
            {
                if (excludeTypes == null)
                    return new string[0];
                else
                    return excludeTypes;
            }

            set
            {
                excludeTypes = value;
                OnPropertyChanged("ExcludeNotificationTypes");
            }
        }
        private string cssClass;

        [WritableValue]
        [PropertyClassification(-5, "Css Class", new[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get { return cssClass; }
            set { cssClass = value; OnPropertyChanged("CssClass"); }
        }
    }
}
