using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using TorveNor.ServiceLayer.Services.Theme;
using System.Xml;
using TorveNor.SL;
using System.IO;

namespace NorbeTix.UI.Themes
{
    /// <summary>
    /// This class manages with access to available themes and store em in  dictionarie
    /// and also manages access to embeded into the application theme resurces
    /// ATTENTION: some methods below crash the app, if iwth IsInitialized == false
    ///   one MUST Initialize() before using this class
    /// </summary>
    public static class ThemeDefinition
    {

        public static event ThemeDefinitionHandler ThemesInitalized;
        internal static event ThemeDefinitionHandler ThemeLoaded;

        /// <summary>
        /// This is filled only by the two-argument Initialize; the other overloads leave it empty.
        /// </summary>
        public static string[] Themes { get { return availableThemes.Select(t => t.Name).ToArray(); } }
        public static string[] LoadedThemes { get { return respository.Keys.ToArray(); } }

        internal static bool IsInitialized = false;

        static public void Initialize(string handlerUri)
        {
            string deviceTheme = ThemesHelper.GetDeviceTheme();
            Initialize(handlerUri, deviceTheme);
        }

        static public void Initialize(string handlerUri, string themeName, string themeTimestamp)
        {
            if (themeName == null)
            {
                Initialize(handlerUri);
                return;
            }
            ThemesHelper.Initialize(handlerUri);
            ResourceDictionary res = ThemesHelper.LoadTheme(themeName, themeTimestamp);
            // Dictionary.Add throws on a duplicate name, so this overload must not run twice for
            // the same theme.
            respository.Add(themeName, res);
            IsInitialized = true;
            // Handlers receive the first loaded theme's name, which is the only theme loaded here.
            if (null != ThemesInitalized)
                SilverDispatcher.Send(() => ThemesInitalized(respository.First().Key));
        }

        /// <summary>
        /// This function must be invoked to initialize class
        /// </summary>
        /// <param name="handlerUri">URI of the host handler that supports dictionary returning function</param>
        static public void Initialize(string handlerUri, string themeName)
        {
            // The choice is persisted or cleared before loading, so a later Initialize(handlerUri)
            // picks up the same device theme.
            if (!String.IsNullOrWhiteSpace(themeName))
                ThemesHelper.SaveDeviceTheme(themeName);
            else
                ThemesHelper.ClearDeviceTheme();
            // first load the device theme
            ThemesHelper.Initialize(handlerUri);
            XElement themesElement = ThemesHelper.Load();
            if (null == themesElement)
                throw new InvalidOperationException("Cannot load themes");
            bool themeFound = false;
            foreach (XElement themeElement in themesElement.Elements("Theme"))
            {
                ThemeNameAndId nameAndId = new ThemeNameAndId();
                nameAndId.Name = themeElement.Attribute("Name").Value;
                nameAndId.Id = themeElement.Attribute("Id").Value;
                nameAndId.LastModifiedOn = DateTime.Parse(themeElement.Attribute("ModifiedDate").Value);
                // This is a case-sensitive comparison. A null or empty themeName never matches,
                // which leads to the fallback below.
                if (0 == string.Compare(nameAndId.Name, themeName))
                {
                    ResourceDictionary res = ThemesHelper.LoadTheme(nameAndId.Name, nameAndId.LastModifiedOn.ToString());
                    respository.Add(nameAndId.Name, res);
                    themeFound = true;
                }
                // Every listed theme is recorded, not just the matched one, so Themes reflects the
                // full server list.
                availableThemes.Add(nameAndId);
            }
            // if this is a laptop or desktop and wasn't passed a device theme, default to the
            // theme the user has setup globally
            if (!themeFound)
            {
                ThemeNameAndId defaultThemeName = availableThemes.FirstOrDefault(s => s.Name == "Default");
                // "Default" is preferred; without it the first listed theme is used, and an empty
                // list leads to the exception.
                ThemeNameAndId themeNameToLoad = defaultThemeName ?? availableThemes.FirstOrDefault();
                if (themeNameToLoad == null)
                    throw new Exception("No Theme found to load.");
                ResourceDictionary res = ThemesHelper.LoadTheme(themeNameToLoad.Name, themeNameToLoad.LastModifiedOn.ToString());
                respository.Add(themeNameToLoad.Name, res);
            }

            if (respository.Count > 0)
            {
                IsInitialized = true;
                if (null != ThemesInitalized)
                    SilverDispatcher.Send(() => ThemesInitalized(respository.First().Key));
            }
            else
            {
                throw new InvalidProgramException("Cannot load the default theme");
            }
        }

        /// <summary>
        /// This function loads theme from the backend
        /// </summary>
        /// <param name="themeName"></param>
        static public void LoadThemeDefinition(string themeName)
        {
            // Called from the UI thread, it re-enters itself on a worker thread so the server
            // fetch never blocks the UI. The work below always runs off the UI thread.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartSafeThread<string>(LoadThemeDefinition, themeName);
                return;
            }
            ResourceDictionary res = ThemesHelper.LoadTheme(themeName, null);
            // Reloading an already loaded theme replaces its dictionary instead of throwing on a
            // duplicate key. The repository is updated on the UI thread, where it is read.
            SilverDispatcher.Send(() =>
            {
                if (respository.ContainsKey(themeName))
                    respository[themeName] = res;
                else
                    respository.Add(themeName, res);
            });
            // Listeners are raised through the dispatcher, so they run on the UI thread even
            // though the load happened on a worker.
            if (null != ThemeLoaded)
                SilverDispatcher.Send(() => ThemeLoaded(themeName));

        }

        static public bool IsKeyReferenced(string themeName, string key)
        {
            XElement e = ThemesHelper.IsKeyReferenced(themeName, key);
            if(e != null)
            {
                // XmlConvert accepts only XML boolean forms ("true", "false", "1", "0") and throws
                // FormatException on anything else.
                return XmlConvert.ToBoolean(e.Value);
            }
            return false;
            
        }

        /// <summary>
        /// This answers only for themes already in respository; an unloaded theme reports false.
        /// </summary>
        static public bool IsKeyDefined(string themeName, string key)
        {
            if (respository.ContainsKey(themeName))
                return respository[themeName].Contains(key);
            return false;
        }

        static private Dictionary<string, ResourceDictionary> respository = new Dictionary<string, ResourceDictionary>(1);
        static private List<ThemeNameAndId> availableThemes = new List<ThemeNameAndId>();

        static public T GetResource<T>(string themeName, string key) where T : class
        {
            return GetResource<T>(themeName, key, Background.Light);
        }
        // for theme XAML we need to also pass a background
        static public T GetResource<T>(string themeName, string key, Background background) where T : class
        {
            // A null or unloaded theme yields null rather than throwing, so callers must handle a
            // missing resource.
            if (themeName == null || !respository.ContainsKey(themeName))
                return null;
            
            // build a background thing on the end of the key and if the theme dictionary
            // contains that, try and use it first - this allows themes to have backgrounds
            // on each theme element that's known at runtime
            string backgroundKey = string.Format("{0}{1}{2}", StripBackgroundInformation(key), "_On", background);
            // Background-specific variants win over the plain key. For key "Header" and
            // Background.Light this looks up "Header_OnLight" first, then falls back to "Header".
            var themeBrush = respository[themeName][backgroundKey] as T;
            if (themeBrush != null)
                return themeBrush;

            var theme = respository[themeName][key] as T;
            return theme;
        }

        public static double GetThemeDouble(string themeName, string key)
        {
            // ContainsKey throws on a null themeName, unlike GetResource.
            if (!respository.ContainsKey(themeName))
                return double.NaN;
            if (respository[themeName][key] != null)
                return (double)respository[themeName][key];
            
            return double.NaN;
        }

        public static IEnumerable<Tuple<string, Color>> GetThemeColors(string themeName)
        {
            if (!respository.ContainsKey(themeName))
                return null;
            List<Tuple<string, Color>> collection = new List<Tuple<string, Color>>();
            ResourceDictionary dictionary = respository[themeName];
            foreach (string key in dictionary.Keys.Cast<string>())
                if (dictionary[key].GetType() == typeof(Color))
                    collection.Add(Tuple.Create(key, ((Color)dictionary[key])));
            return collection;
        }

        public static  IEnumerable<Tuple<string, Brush>> GetThemeSelectableResources(string themeName)
        {
            var brushes = new List<Tuple<string, Brush>>();
            // AddRange throws if the theme is not loaded, because the helpers then return null.
            brushes.AddRange(GetThemeSolidBrushes(themeName));
            brushes.AddRange(GetThemeGradientsBrushes(themeName));
            return brushes;
        }

        private static IEnumerable<Tuple<string, Brush>> GetThemeSolidBrushes(string themeName)
        {
            // Selectable brushes are recognised purely by key prefix: "S-" for solid and "G-" for
            // gradient.
            return GetThemeBrushes(themeName, key => key.StartsWith("S-"), null);
        }
        public static IEnumerable<Tuple<string, Brush>> GetThemeGradientsBrushes(string themeName)
        {
            return GetThemeBrushes(themeName, key => key.StartsWith("G-"), null);
        }
        public static IEnumerable<Tuple<string, Brush>> GetThemeBrushes(string themeName)
        {
            return GetThemeBrushes(themeName, null, null);
        }
        /// <summary>
        /// This function returns available color set
        /// </summary>
        /// <param name="themeName"></param>
        /// <returns></returns>
        public static IEnumerable<Tuple<string, Brush>> GetThemeBrushes(string themeName, Predicate<string> keysFilter, Predicate<Brush> valuesFilter)
        {
            // An unloaded theme gives null, not an empty list.
            if (!respository.ContainsKey(themeName))
                return null;
            List<Tuple<string, Brush>> collection = new List<Tuple<string, Brush>>();
            ResourceDictionary dictionary = respository[themeName];
            foreach (string key in dictionary.Keys.Cast<string>())
            {
                // IsAssignableFrom admits every Brush subtype, so solid and gradient brushes both
                // pass.
                if (!typeof(Brush).IsAssignableFrom(dictionary[key].GetType()))
                    continue;
                if (keysFilter != null && keysFilter(key) == false)
                    continue;
                Brush brush = (Brush)dictionary[key];
                if (valuesFilter != null && valuesFilter(brush) == false)
                    continue;
                collection.Add(Tuple.Create(key, ((Brush)dictionary[key])));
            }
            return collection;
        }
        /// <summary>
        /// This function returns theme definition 
        /// 
        /// This function can be used to load a theme without causing any changes to
        /// the UI.
        /// 
        /// </summary>
        /// <param name="themeName"></param>
        /// <returns></returns>
        public static XElement GetThemeDefinition(string themeName)
        {
            return ThemesHelper.LoadThemeDefinition(themeName);
            
        }
        /// <summary>
        /// This function returns an array of possible theme names
        /// </summary>
        /// <returns></returns>
        public static string[] GetAvailableThemes()
        {
            List<string> arr = new List<string>();
            // This queries the server on every call instead of reading availableThemes, so it
            // works before Initialize.
            XElement themesElement = ThemesHelper.Load();
            if (null == themesElement)
                throw new InvalidOperationException("Cannot load themes");
            foreach (XElement themeElement in themesElement.Elements("Theme"))
            {
                string themeName = themeElement.Attribute("Name").Value;
                arr.Add(themeName);
            }
            return arr.ToArray();
        }

        // this strips the theme element of the Background terminology so that themes can
        // work at runtime over any background and they stay consistent
        private static string StripBackgroundInformation(string key)
        {
            // find if there is a known background key appended on the end
            var lastIndexOf = key.LastIndexOf("_On");
            // Keys without "_On" are returned unchanged.
            if (lastIndexOf == -1)
                return key;
            // The suffix taken includes the "_On" marker itself, for example "_OnDark" from
            // "Header_OnDark".
            var bgKey = key.Substring(lastIndexOf);
            var backgroundNames = Extenders.GetEnumNames(typeof (Background));
            // The suffix is stripped only when it matches a Background name; otherwise the key is
            // kept as is.
            if (backgroundNames.Contains(bgKey))
            {
                // strip it off
                return key.Substring(0, lastIndexOf);
            }
           return key;
        }
    }
}
