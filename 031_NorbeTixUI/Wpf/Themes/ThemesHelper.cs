// The client's theme loader: the controls run in the platform's process, so the
// themes are read from the platform's theme service
namespace NorbeTix.UI.Themes
{
    using System.Globalization;
    using System.IO;
    using System.IO.IsolatedStorage;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using System.Xml.Linq;
    using NorbeTix.UI.Utilities;
    using TorveNor.ServiceLayer.Services.Theme;

    internal static class ThemesHelper
    {
        private const string DeviceThemeFile = "DeviceTheme.txt";
        private static readonly XNamespace Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";

        /// <summary>
        /// The address of the host's theme handler. The platform's theme service is called in process, so
        /// nothing is read from it.
        /// </summary>
        internal static void Initialize(string handlerUri)
        {
        }

        /// <summary>
        /// The themes: a Theme element (Name, Id, ModifiedDate) for each.
        /// </summary>
        internal static XElement Load()
        {
            return new XElement("Themes", ThemeService.Instance.GetThemeNameAndIds(SilverServices.Context).Select(t =>
                new XElement("Theme", new XAttribute("Name", t.Name), new XAttribute("Id", t.Id ?? string.Empty),
                    new XAttribute("ModifiedDate", t.LastModifiedOn.ToString("o", CultureInfo.InvariantCulture)))));
        }

        /// <summary>
        /// The theme's resources: its colors, its gradients and solid brushes, its control brushes (under
        /// "Category.Control.Property"), its image ids and its default values, each under its key.
        /// </summary>
        internal static ResourceDictionary LoadTheme(string themeName, string themeTimestamp)
        {
            ResourceDictionary resources = new ResourceDictionary();
            ThemeData theme = ThemeService.Instance.GetThemeDataByName(SilverServices.Context, themeName);
            if (theme == null)
                return resources;
            foreach (ThemeColor color in theme.Colors ?? new ThemeColor[0])
                resources[color.Name] = ColorUtilities.GetColorFromString(color.Color);
            foreach (ThemeGradient gradient in theme.Gradients ?? new ThemeGradient[0])
                resources[gradient.Name] = gradient.ToDesignerColor().ConvertToBrush();
            foreach (ThemeBrush brush in theme.Brushes ?? new ThemeBrush[0])
            {
                object value = brush.Gradient != null ? resources[brush.Gradient] : brush.Color != null && resources.Contains(brush.Color) ? resources[brush.Color] : null;
                resources[string.Format("{0}.{1}.{2}", brush.Category, brush.Control, brush.Property)] =
                    value is Color ? new SolidColorBrush((Color)value) : value ?? new SolidColorBrush(ColorUtilities.GetColorFromString(brush.Color));
            }
            foreach (ThemeImage image in theme.Images ?? new ThemeImage[0])
                resources[image.Name] = image.Id;
            foreach (ThemeDefault value in theme.Defaults ?? new ThemeDefault[0])
                resources[value.Name] = value.Value;
            return resources;
        }

        /// <summary>
        /// The theme's definition, as ThemeUtils reads it: its Colors, Gradients, Brushes, Images and Defaults.
        /// </summary>
        internal static XElement LoadThemeDefinition(string themeName)
        {
            ThemeData theme = ThemeService.Instance.GetThemeDataByName(SilverServices.Context, themeName) ?? new ThemeData();
            return new XElement(Presentation + "ThemeDefinition", new XAttribute(XNamespace.Xmlns + "x", Xaml),
                new XElement(Presentation + "Colors", (theme.Colors ?? new ThemeColor[0]).Select(c => Keyed("Color", c.Name, c.Color ?? string.Empty))),
                new XElement(Presentation + "Gradients", (theme.Gradients ?? new ThemeGradient[0]).Select(g =>
                {
                    if (g.GradientType == ThemeGradientType.SolidColor)
                        return Keyed("SolidColorBrush", g.Name, new XAttribute("Color", g.Color ?? string.Empty));
                    return Keyed("LinearGradientBrush", g.Name, new XAttribute("StartPoint", g.StartPoint ?? "0,0"), new XAttribute("EndPoint", g.EndPoint ?? "0,1"),
                        (g.Gradients ?? new ThemeGradientBreak[0]).Select(b => new XElement(Presentation + "GradientStop",
                            new XAttribute("Color", b.Color ?? string.Empty), new XAttribute("Offset", b.Offset.ToString(CultureInfo.InvariantCulture)))));
                })),
                new XElement(Presentation + "Brushes", (theme.Brushes ?? new ThemeBrush[0]).Select(b => new XElement(Presentation + "Brush",
                    new XAttribute("Key", string.Format("{0}.{1}.{2}", b.Category, b.Control, b.Property)), new XAttribute("Value", b.Gradient ?? b.Color ?? string.Empty)))),
                new XElement(Presentation + "Images", (theme.Images ?? new ThemeImage[0]).Select(i => Keyed("String", i.Name, i.Id ?? string.Empty))),
                new XElement(Presentation + "Defaults", (theme.Defaults ?? new ThemeDefault[0]).Select(d => Keyed("Double", d.Name, d.Value.ToString(CultureInfo.InvariantCulture)))));
        }

        private static XElement Keyed(string name, string key, params object[] content)
        {
            return new XElement(Presentation + name, new XAttribute(Xaml + "Key", key), content);
        }

        /// <summary>
        /// Whether one of the theme's control brushes paints with the color or gradient of this key.
        /// </summary>
        internal static XElement IsKeyReferenced(string themeName, string key)
        {
            ThemeData theme = ThemeService.Instance.GetThemeDataByName(SilverServices.Context, themeName);
            bool referenced = theme != null && (theme.Brushes ?? new ThemeBrush[0]).Any(b => b.Color == key || b.Gradient == key);
            return new XElement("IsKeyReferenced", referenced);
        }

        /// <summary>
        /// The theme chosen on this device, kept in the user's isolated storage (none: null).
        /// </summary>
        internal static string GetDeviceTheme()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForAssembly())
            {
                if (!store.FileExists(DeviceThemeFile))
                    return null;
                using (StreamReader reader = new StreamReader(store.OpenFile(DeviceThemeFile, FileMode.Open, FileAccess.Read)))
                    return reader.ReadToEnd();
            }
        }

        internal static void SaveDeviceTheme(string themeName)
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForAssembly())
            using (StreamWriter writer = new StreamWriter(store.OpenFile(DeviceThemeFile, FileMode.Create, FileAccess.Write)))
                writer.Write(themeName);
        }

        internal static void ClearDeviceTheme()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForAssembly())
                if (store.FileExists(DeviceThemeFile))
                    store.DeleteFile(DeviceThemeFile);
        }
    }
}
