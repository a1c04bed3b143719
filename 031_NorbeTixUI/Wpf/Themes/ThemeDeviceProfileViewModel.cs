// The theme editor's view of one device profile: the profile's
// values, filled in from the theme's defaults where the profile holds none, edited through a ReflectionContextProvider
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TorveNor.ServiceLayer.Services.Theme;
namespace NorbeTix.UI.Themes
{
    public sealed class ThemeDeviceProfileViewModel : ThemeDeviceProfile
    {
        private static readonly PropertyInfo[] profileProperties = typeof(ThemeDeviceProfile)
            .GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.CanWrite).ToArray();

        public ThemeDeviceProfileViewModel(ThemeDeviceProfile profile, IEnumerable<ThemeDefault> defaults)
        {
            Copy(profile, this);
            FillFromDefaults(this, defaults);
        }

        /// <summary>
        /// A profile for a theme that holds none for a device: every value that a theme default of the same
        /// name gives, and every "Use...Default" switch on.
        /// </summary>
        public static ThemeDeviceProfile GetDefaultThemeDeviceProfile(IEnumerable<ThemeDefault> defaults)
        {
            ThemeDeviceProfile profile = new ThemeDeviceProfile();
            foreach (PropertyInfo property in profileProperties.Where(p => p.PropertyType == typeof(bool) && p.Name.StartsWith("Use") && p.Name.EndsWith("Default")))
                property.SetValue(profile, true);
            FillFromDefaults(profile, defaults);
            return profile;
        }

        /// <summary>
        /// The edited values as a plain profile; a number that was edited counts as stored.
        /// </summary>
        public ThemeDeviceProfile GetThemeDeviceProfile()
        {
            ThemeDeviceProfile profile = new ThemeDeviceProfile();
            Copy(this, profile);
            foreach (PropertyInfo property in profileProperties.Where(p => p.PropertyType == typeof(double)))
            {
                PropertyInfo has = HasProperty(property);
                if (has != null && (double)property.GetValue(profile) != 0)
                    has.SetValue(profile, true);
            }
            return profile;
        }

        private static void FillFromDefaults(ThemeDeviceProfile profile, IEnumerable<ThemeDefault> defaults)
        {
            foreach (ThemeDefault themeDefault in defaults ?? Enumerable.Empty<ThemeDefault>())
            {
                PropertyInfo property = profileProperties.FirstOrDefault(p => p.Name == themeDefault.Name && p.PropertyType == typeof(double));
                if (property == null)
                    continue;
                PropertyInfo has = HasProperty(property);
                if (has != null && (bool)has.GetValue(profile))
                    continue;
                property.SetValue(profile, themeDefault.Value);
                if (has != null)
                    has.SetValue(profile, true);
            }
        }

        private static PropertyInfo HasProperty(PropertyInfo property)
        {
            return profileProperties.FirstOrDefault(p => p.Name == "Has" + property.Name && p.PropertyType == typeof(bool));
        }

        private static void Copy(ThemeDeviceProfile from, ThemeDeviceProfile to)
        {
            if (from == null)
                return;
            foreach (PropertyInfo property in profileProperties)
                property.SetValue(to, property.GetValue(from));
        }
    }
}
