/*
 * Loads the default theme from themes.xml and, per fragment type, compares the brush, color and
 * font entries in that theme's fragment files against a ThemeData, collecting the entries the
 * ThemeData lacks. LoadFragemtInThemeData is the entry point: under a static lock it skips types
 * already loaded, reads the theme lazily, then parses matching fragment files and records the type
 * in LoadedFragments. Calling Initlize with a different theme name clears LoadedFragments and the
 * three result lists, so later calls rebuild them. Results accumulate across calls, so callers
 * read BrushesNotInTheme, ColorsNotInTheme and FontsInTheme after loading the types they need.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using System.Xml;
using System.Xml.Linq;
using TorveNor.ServiceLayer.Services.Theme;

namespace ZalvoVia.MVC.Host.Controllers {
    public class ThemeHelper {
        private const string NAME_ATTRIBUTE = "Name";
        private const string TYPE_ATTRIBUTE = "Type";
        private const string PATH_ATTRIBUTE = "Path";
        private const string IS_DEFAULT_ATTRIBUTE = "IsDefault";
        private const string DEPENDS_ON_ATTRIBUTE = "DependsOn";
        private const string USE_IN_DEFINITION_ATTRIBUTE = "UseInDefinition";

        private Theme _theme;
        /// <summary>
        /// Static, so it serializes fragment loads and resets across every ThemeHelper instance,
        /// although the fields it guards belong to each instance.
        /// </summary>
        private static readonly object ThemeLocker = new object();
        /// <summary>
        /// Null until the first fragment load; a type listed here is not loaded again until
        /// Initlize clears the list.
        /// </summary>
        public List<FragmentType> LoadedFragments { get; private set; }
        private string _themeName = "Default";
        public List<ThemeBrush> BrushesNotInTheme { get; private set; }
        public List<ThemeColor> ColorsNotInTheme { get; private set; }
        public List<ThemeFont> FontsInTheme { get; private set; }

        public void LoadFragemtInThemeData(FragmentType fragmentType, ThemeData themeData) {
            lock (ThemeLocker) {
                if (LoadedFragments !=null && LoadedFragments.Contains(fragmentType)) {
                    return;
                }
                if (_theme == null) {
                    // When a default theme is found it is read once per instance; if none is
                    // marked default, _theme stays null and themes.xml is read again for each new
                    // fragment type.
                    LoadTheme();
                }
                LoadFragment(themeData, fragmentType);
            }
        }

        /// <summary>
        /// Clears the cached results only when the theme name changes; _theme is
        /// kept across the change.
        /// </summary>
        public void Initlize(ThemeData themeData, string themeName) {
            // This lock is ThemeLocker, so a reset here cannot run at the same time as a
            // fragment load.
            lock (ThemeLocker) {
                if (_themeName != themeName) {
                    _themeName = themeName;
                    LoadedFragments = null;
                    BrushesNotInTheme = null;
                    ColorsNotInTheme = null;
                    FontsInTheme = null;
                }
            }
        }


        /// <summary>
        /// Every child of the themes.xml root becomes one Theme; IsDefault goes through XmlConvert,
        /// so "true" or "1" mark the default and a missing attribute means false.
        /// </summary>
        private static IEnumerable<Theme> GetThemes(string themeFilePath) {
            List<Theme> themes = new List<Theme>(1);
            var elements = XElement.Load(themeFilePath).Elements();

            foreach (var element in elements) {
                themes.Add(new Theme {
                    Name = element.Attribute(NAME_ATTRIBUTE) != null ? element.Attribute(NAME_ATTRIBUTE).Value : null,
                    Path = element.Attribute(PATH_ATTRIBUTE) != null ? element.Attribute(PATH_ATTRIBUTE).Value : null,
                    IsDefault = element.Attribute(IS_DEFAULT_ATTRIBUTE) != null
                        ? XmlConvert.ToBoolean(element.Attribute(IS_DEFAULT_ATTRIBUTE).Value)
                        : false,
                    Fragments = new List<Fragment>(GetFragmentsFromThemeElement(element))
                });
            }

            return themes;
        }

        private static IEnumerable<Fragment> GetFragmentsFromThemeElement(XElement themeElement) {
            var fragments = new List<Fragment>();
            // Fragments are the grandchildren of the theme element, one level below its direct
            // children. Each path is the theme's Path joined with the fragment's Path, so a theme
            // with fragments must carry Path. Type is parsed case-insensitively, and an unknown
            // type name makes Enum.Parse throw.
            foreach (var child in themeElement.Elements().Elements()) {
                fragments.Add(new Fragment {
                    Path =
                        Path.Combine(themeElement.Attribute(PATH_ATTRIBUTE).Value,
                            child.Attribute(PATH_ATTRIBUTE).Value),
                    Type = (FragmentType)Enum.Parse(typeof(FragmentType), child.Attribute(TYPE_ATTRIBUTE).Value, true),
                    Name = child.Attribute(NAME_ATTRIBUTE) == null ? null : child.Attribute(NAME_ATTRIBUTE).Value,
                    DependsOn =
                        child.Attribute(DEPENDS_ON_ATTRIBUTE) == null ? null : child.Attribute(DEPENDS_ON_ATTRIBUTE).Value,
                    UseInThemeDefinition =
                        child.Attribute(USE_IN_DEFINITION_ATTRIBUTE) != null
                            ? XmlConvert.ToBoolean(child.Attribute(USE_IN_DEFINITION_ATTRIBUTE).Value)
                            : false
                });
            }
            return fragments;
        }

        private void LoadTheme() {
            string themeFile = Path.Combine(WebPhysicalPath, "themes.xml");
            IEnumerable<Theme> themes = GetThemes(themeFile);
            // Only the first theme with IsDefault set is kept; the others are parsed and dropped.
            _theme = themes.FirstOrDefault(t => t.IsDefault);
        }
        /// <summary>
        /// The XAML namespace, used to read the x:Key attributes of color files.
        /// </summary>
        private static XNamespace keyNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static XNamespace KeyNamespace {
            get { return keyNamespace; }
        }

        private static string WebPhysicalPath {
            get {
                // With an application context, files are resolved from an SLUI folder inside the
                // parent of the content root directory; without one, from the process working
                // directory.
                if (DecisionsApplicationContext.Current != null)
                    return Path.Combine(Directory.GetParent(BaseDirectoryConstant.ContentRootDirectory).FullName, "SLUI");

                return Directory.GetCurrentDirectory();
            }
        }

        private void LoadFragment(ThemeData themeData, FragmentType fragmentType) {
            if (_theme != null) {
                // Only fragments flagged UseInThemeDefinition and of the requested type are read.
                var fragments = _theme.Fragments.Where(f => f.UseInThemeDefinition && f.Type == fragmentType);
                foreach (var fragment in fragments) {
                    // Joined with a forward slash instead of Path.Combine; the fragment path
                    // already includes the theme folder from GetFragmentsFromThemeElement.
                    string filePath =  string.Format("{0}/{1}", WebPhysicalPath, fragment.Path);
                    XElement document = XElement.Load(filePath);

                    // Each of the three types has its own parser; a fragment of any other type is
                    // loaded as XML and then not used.
                    if (fragmentType == FragmentType.Brushes)
                        AddKeyedBrushes(document, themeData);


                    if (fragmentType == FragmentType.Colors)
                        AddKeyedColor(document, themeData);

                    if (fragmentType == FragmentType.Fonts)
                        AddKeyedFont(document, themeData);
                   

                }

            }
            // The type is recorded even when there is no theme or no matching fragment, so a later
            // call for it returns at once.
            if(LoadedFragments == null)
                LoadedFragments = new List<FragmentType>();

            LoadedFragments.Add(fragmentType);

        }

        private static ThemeBrush ThemeBrushFromXElement(XElement element) {
            string key = element.Attribute("Key").Value;
            string value = element.Attribute("Value").Value;

            ThemeBrush themeBrush = new ThemeBrush();
            // The last two dot-separated segments are Control and Property, and everything before
            // them is Category. For example, "Grid.Header.Button.Background" gives Category
            // "Grid.Header", Control "Button" and Property "Background". A two-segment key gives
            // an empty Category, and a key with no dot makes the count negative, so string.Join
            // throws.
            string[] keySegments = key.Split('.');
            themeBrush.Category = string.Join(".", keySegments, 0, keySegments.Length - 2);
            themeBrush.Control = keySegments[keySegments.Length - 2];
            themeBrush.Property = keySegments[keySegments.Length - 1];
            // The value prefix decides the kind: a value starting with "C" is kept as Color and
            // one starting with "G-" as Gradient. Any other value leaves both null.
            themeBrush.Color = value.StartsWith("C") ? value : null;
            themeBrush.Gradient = value.StartsWith("G-") ? value : null;

            return themeBrush;
        }

        private void AddKeyedBrushes(XElement root, ThemeData themeData) {
            var elements = root.Elements();
            foreach (var element in elements) {
                var keyAttribute = element.Attribute("Key");
                // Elements without a Key attribute are skipped.
                if (keyAttribute != null) {
                    string[] keySegments = keyAttribute.Value.Split('.');
                    string category = string.Join(".", keySegments, 0, keySegments.Length - 2);
                    string control = keySegments[keySegments.Length - 2];
                    string property = keySegments[keySegments.Length - 1];

                    // A brush counts as present when Category, Control and Property all match
                    // exactly; only absent ones are added to BrushesNotInTheme.
                    var brushFound = themeData.Brushes.Any<ThemeBrush>(
                        b => string.Equals(b.Category, category) &&
                        string.Equals(b.Control, control) &&
                        string.Equals(b.Property, property));
                    
                    if (!brushFound)
                    {
                        if(BrushesNotInTheme == null)
                            BrushesNotInTheme = new List<ThemeBrush>();
                        BrushesNotInTheme.Add(ThemeBrushFromXElement(element));
                    }
                }
            }
        }

        private static ThemeColor ThemeColorFromXElement(XElement element) {
            // The color name comes from x:Key and the color value from the element's text content.
            return new ThemeColor {
                Name = element.Attribute(KeyNamespace + "Key").Value,
                Color = element.Value,
            };
        }

        private void AddKeyedColor(XElement root, ThemeData themeData) {
            
            var elements = root.Elements();
            foreach (var element in elements) {
                // Each child must carry x:Key: without it keyAttribute is null and reading Value
                // throws, whereas the brush loader skips keyless elements.
                var keyAttribute = element.Attribute(KeyNamespace + "Key");
                string key = keyAttribute.Value;

                // Colors match by name only; unmatched ones go into ColorsNotInTheme.
                var brushFound = themeData.Colors.Any(b => string.Equals(b.Name, key));

                if (!brushFound)
                {
                    if (ColorsNotInTheme == null)
                        ColorsNotInTheme = new List<ThemeColor>();
                    ColorsNotInTheme.Add(ThemeColorFromXElement(element));
                }
            }
        }

        private void AddKeyedFont(XElement root, ThemeData themeData)
        {
            var elements = root.Elements();
            foreach (var element in elements)
            {
                // Every child needs a Key attribute, which is matched by name against
                // themeData.Fonts.
                string key = element.Attribute("Key").Value;
                
                var fontFound = themeData.Fonts.Any(f => string.Equals(f.Name, key));

                // Like the brush and color lists, FontsInTheme collects the fonts whose key is not
                // found in themeData.Fonts.
                if (!fontFound)
                {
                    if (FontsInTheme == null)
                        FontsInTheme = new List<ThemeFont>();
                    FontsInTheme.Add(ThemeFontFromXElement(element));
                }
            }
        }

        private static ThemeFont ThemeFontFromXElement(XElement element)
        {
            ThemeFont themeFont = new ThemeFont();
            string key = element.Attribute("Key").Value;
            bool generateTextBlock = element.Attribute("GenerateTextBlock") != null ? XmlConvert.ToBoolean(element.Attribute("GenerateTextBlock").Value) : false;

            // With GenerateTextBlock true, the font is built as a ThemeLabel that also carries
            // layout and text settings. NaN width, height and line height mean unset, and other
            // missing attributes fall back to the defaults listed.
            if (generateTextBlock)
            {
                themeFont = new ThemeLabel() {
                    Width = element.Attribute("Width") != null ? XmlConvert.ToDouble(element.Attribute("Width").Value) : double.NaN,
                    Height = element.Attribute("Height") != null ? XmlConvert.ToDouble(element.Attribute("Height").Value) : double.NaN,
                    Visibility = element.Attribute("Visibility") != null ? element.Attribute("Visibility").Value : "Visible",
                    Opacity = element.Attribute("Opacity") != null ? XmlConvert.ToDouble(element.Attribute("Opacity").Value) : 1,
                    Cursor = element.Attribute("Cursor") != null ? element.Attribute("Cursor").Value : "Arrow",
                    Foreground = element.Attribute("Foreground") != null ? element.Attribute("Foreground").Value : null,
                    LineHeight = element.Attribute("LineHeight") != null ? XmlConvert.ToDouble(element.Attribute("LineHeight").Value) : double.NaN,
                    Text = element.Attribute("Text") != null ? element.Attribute("Text").Value : null,
                    Underlined = element.Attribute("Underlined") != null ? element.Attribute("Underlined").Value == "Underline" : false,
                    TextWrapping = element.Attribute("TextWrapping") != null ? element.Attribute("TextWrapping").Value : "Wrap",
                    TextAlignment = element.Attribute("TextAlignment") != null ? element.Attribute("TextAlignment").Value : "Left",
                    TextTrimming = element.Attribute("TextTrimming") != null ? element.Attribute("TextTrimming").Value : "None",
                    VerticalAlignment = element.Attribute("VerticalAlignment") != null ? element.Attribute("VerticalAlignment").Value : "Top",
                    HorizontalAlignment = element.Attribute("HorizontalAlignment") != null ? element.Attribute("HorizontalAlignment").Value : "Left",
                };
                
            }
            
            // The settings below apply to plain fonts and labels alike. FontFamily is required,
            // while FontSize defaults to 11 and must be an integer, so "11.5" makes XmlConvert
            // throw. Bold and Italic are true only for the exact values "Bold" and "Italic", so
            // FontWeight="SemiBold" gives Bold false.
            themeFont.Name = key;
            themeFont.FontName = element.Attribute("FontFamily").Value;
            themeFont.Size = element.Attribute("FontSize") != null ? XmlConvert.ToInt32(element.Attribute("FontSize").Value) : 11;
            themeFont.Bold = element.Attribute("FontWeight") != null ? element.Attribute("FontWeight").Value == "Bold" : false;
            themeFont.Italic = element.Attribute("FontStyle") != null ? element.Attribute("FontStyle").Value == "Italic" : false;
            themeFont.Stretch = element.Attribute("FontStretch") != null ? element.Attribute("FontStretch").Value : "Normal";
            return themeFont;
        }
    }
}
