using System;
using System.Reflection;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.Theme
{
    [DataContract]
    [Writable]
    public class ThemeBrush
    {
        /// <summary>
        /// Gets or sets the category.
        /// </summary>
        /// <value>The category.</value>
        [WritableValue]
        [DataMember]
        public String Category { get; set; }

        /// <summary>
        /// Gets or sets the control.
        /// </summary>
        /// <value>The control.</value>
        [WritableValue]
        [DataMember]
        public String Control { get; set; }

        /// <summary>
        /// Gets or sets the property.
        /// </summary>
        /// <value>The property.</value>
        [WritableValue]
        [DataMember]
        public String Property { get; set; }

        /// <summary>
        /// Gets or sets the color.
        /// </summary>
        /// <value>The color.</value>
        [WritableValue]
        [DataMember]
        public String Color { get; set; }

        /// <summary>
        /// Gets or sets the gradient.
        /// </summary>
        /// <value>The gradient.</value>
        [WritableValue]
        [DataMember]
        public String Gradient { get; set; }
    }

    [Writable]
    [DataContract]
    public class ThemeColor
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        [WritableValue]
        [DataMember]
        public String Name { get; set; }

        /// <summary>
        /// Gets or sets the color.
        /// </summary>
        /// <value>The color.</value>
        [WritableValue]
        [DataMember]
        public String Color { get; set; }

        /// <summary>
        /// Gets or sets the original color.
        /// </summary>
        /// <value>The original color.</value>
        [WritableValue]
        [DataMember]
        public String OriginalColor { get; set; }
    }

    [Writable]
    [DataContract]
    public class ThemeData
    {
        /// <summary>
        /// Gets or sets the brushes.
        /// </summary>
        /// <value>The brushes.</value>
        [WritableValue]
        [DataMember]
        public ThemeBrush[] Brushes { get; set; }

        /// <summary>
        /// Gets or sets the colors.
        /// </summary>
        /// <value>The colors.</value>
        [WritableValue]
        [DataMember]
        public ThemeColor[] Colors { get; set; }

        /// <summary>
        /// Gets or sets the gradients.
        /// </summary>
        /// <value>The gradients.</value>
        [WritableValue]
        [DataMember]
        public ThemeGradient[] Gradients { get; set; }

        /// <summary>
        /// Gets or sets the fonts.
        /// </summary>
        /// <value>The fonts.</value>
        [WritableValue]
        [DataMember]
        public ThemeFont[] Fonts { get; set; }

        /// <summary>
        /// Gets or sets the images.
        /// </summary>
        /// <value>The images.</value>
        [WritableValue]
        [DataMember]
        public ThemeImage[] Images { get; set; }

        /// <summary>
        /// Gets or sets the defaults.
        /// </summary>
        /// <value>The defaults.</value>
        [WritableValue]
        [DataMember]
        public ThemeDefault[] Defaults { get; set; }

        /// <summary>
        /// Gets or sets the desktop default.
        /// </summary>
        /// <value>The desktop default.</value>
        [WritableValue]
        [DataMember]
        public ThemeDeviceProfile DesktopDefaults { get; set; }

        /// <summary>
        /// Gets or sets the mobile default.
        /// </summary>
        /// <value>The mobile default.</value>
        [WritableValue]
        [DataMember]
        public ThemeDeviceProfile MobileDefaults { get; set; }

        /// <summary>
        /// Gets or sets the slate default.
        /// </summary>
        /// <value>The slate default.</value>
        [WritableValue]
        [DataMember]
        public ThemeDeviceProfile SlateDefaults { get; set; }

        /// <summary>
        /// Gets or sets the timestamp.
        /// </summary>
        /// <value>The timestamp.</value>
        [WritableValue]
        [DataMember]
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// Copies each named theme default into every device profile that exists, but only into
        /// values the profile has not set itself.
        /// </summary>
        internal void UpdateThemeDefaults()
        {
            // With no defaults there is nothing to copy and the profiles are left as they are.
            if (ArrayUtilities.IsEmpty(Defaults))
            {
                return;
            }
            foreach (ThemeDefault themeDefault in Defaults)
            {
                // Dots are removed to form a property name, so a default named
                // "ContextMenuItem.MinHeight" maps to ContextMenuItemMinHeight and its flag
                // HasContextMenuItemMinHeight.
                string propertyName = themeDefault.Name.Replace(".", string.Empty);
                double propertyValue = themeDefault.Value;
                // A device profile that is null is skipped, not created.
                if (DesktopDefaults != null)
                {
                    SetDefaultPropertyIfMissing(DesktopDefaults, propertyName, propertyValue);
                }
                if (MobileDefaults != null)
                {
                    SetDefaultPropertyIfMissing(MobileDefaults, propertyName, propertyValue);
                }
                if (SlateDefaults != null)
                {
                    SetDefaultPropertyIfMissing(SlateDefaults, propertyName, propertyValue);
                }
            }
        }

        /// <summary>
        /// Sets the value by reflection only when a matching "Has" flag exists and is false. A name
        /// with no flag, or no matching property, is ignored without error.
        /// </summary>
        private static void SetDefaultPropertyIfMissing(object themeDefault, string propertyName, double propertyValue)
        {
            PropertyInfo hasProperty = themeDefault.GetType().GetProperty(string.Format("Has{0}", propertyName), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetProperty);
            // The flag is cast to bool, so a "Has" property of any other type would throw here.
            if (hasProperty != null && !(bool)hasProperty.GetValue(themeDefault))
            {
                // Only public properties are found here, while the flag lookup above also finds
                // non-public ones.
                PropertyInfo property = themeDefault.GetType().GetProperty(propertyName);
                if (property != null)
                {
                    // The flag is left false, so a value filled from a default still counts as
                    // unset and a later run can overwrite it.
                    property.SetValue(themeDefault, propertyValue);
                }
            }
        }
    }

    [Writable]
    [DataContract]
    public class ThemeDefault
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        [WritableValue]
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        [WritableValue]
        [DataMember]
        public double Value { get; set; }
    }
}
