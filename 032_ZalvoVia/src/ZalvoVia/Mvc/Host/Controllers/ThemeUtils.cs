/*
 * Builds XAML resource dictionaries and theme definition documents for a named theme by merging
 * XML fragment files listed in a themes.xml file with theme data from the theme service. GetThemes
 * parses themes.xml into Theme objects whose Fragment paths point at resource files. GetTheme,
 * GetThemeTimestamp and GetThemeDefinition resolve the name the same way: a non-default file theme
 * gets the default theme's fragments prepended, and a name missing from the file falls back to the
 * default file theme plus service ThemeData. Resources are gathered in per-category lists of Pair
 * objects (First is the key attribute, Second the element), so a later fragment or service entry
 * with the same key replaces the element while keeping its position. The lists are written out in
 * a fixed category order.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Collections.Generic;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using System.Security.Principal;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Security;
using Newtonsoft.Json;
using TorveNor.ServiceLayer.Services.Theme;
using System.Web.UI;

namespace ZalvoVia.MVC.Host.Controllers
{
	/// <summary>
	/// Holds no mutable state beyond the font type table filled once by the static constructor.
	/// Every public method reads themes.xml and the fragment files from disk again on each call.
	/// </summary>
	public static class ThemeUtils
	{
        // fragment attributes
		const string NAME_ATTRIBUTE = "Name";
		/// <summary>
		/// Key is matched unqualified in alias files and on font elements; generated resources
		/// carry it in KeyNamespace through GetAttributeForKey.
		/// </summary>
		const string KEY_ATTRIBUTE = "Key";
		const string VALUE_ATTRIBUTE = "Value";
        const string TYPE_ATTRIBUTE = "Type";
		const string PATH_ATTRIBUTE = "Path";
        const string IS_DEFAULT_ATTRIBUTE = "IsDefault";
        const string DEPENDS_ON_ATTRIBUTE = "DependsOn";
        const string USE_IN_DEFINITION_ATTRIBUTE = "UseInDefinition";

        // resource drictionary elements
        const string GENERATE_TEXT_BLOCK_ATTRIBUTE = "GenerateTextBlock";

        /// <summary>
        /// Declared on the theme definition root under the themes prefix, and also listed in
        /// IgnorableNamespaces.
        /// </summary>
        static readonly XNamespace DecisionsNamespace = XNamespace.Get(@"http://decisions.com/themes");
        /// <summary>
        /// Namespace for every XAML element that is created here (ResourceDictionary, Color,
        /// brushes, Style, Setter, and the definition grouping elements).
        /// </summary>
        static readonly XNamespace RootNamespace = XNamespace.Get(@"http://schemas.microsoft.com/winfx/2006/xaml/presentation");
        /// <summary>
        /// Namespace that turns Key into the XAML x:Key attribute used by every generated resource.
        /// </summary>
        static readonly XNamespace KeyNamespace = XNamespace.Get(@"http://schemas.microsoft.com/winfx/2006/xaml");
        /// <summary>
        /// The sys namespace, used for the String and Double primitive resources (images, defaults,
        /// font parts, timestamp).
        /// </summary>
        static readonly XNamespace CoreNamespace = XNamespace.Get(@"clr-namespace:System;assembly=mscorlib");

        /// <summary>
        /// Fragment root attributes whose value is one of these URIs are not copied onto the output
        /// root. Any other root attribute, such as an extra xmlns prefix declaration, is copied so
        /// that prefixed content in the fragment still resolves. The string value converts
        /// implicitly to XNamespace, and equal URIs give the same XNamespace instance, so Contains
        /// matches.
        /// </summary>
        static readonly XNamespace[] IgnorableNamespaces = new XNamespace[] {
            XNamespace.Get(@"http://schemas.microsoft.com/winfx/2006/xaml/presentation"),
            XNamespace.Get(@"http://decisions.com/themes"),
            XNamespace.Get(@"http://www.w3.org/2001/XMLSchema-instance") };

        /// <summary>
        /// Returns a new element on each read, so each GetTheme call builds its own root instead of
        /// sharing a static node.
        /// </summary>
        static XElement ResourceDictionaryElement
        {
            get { return new XElement(RootNamespace + "ResourceDictionary"); }
        }

        /// <summary>
        /// Supplies the themes prefix on the root built by GetThemeDefinition.
        /// </summary>
        static readonly XAttribute ThemesNamespaceAttribute = new XAttribute(XNamespace.Xmlns + "themes", DecisionsNamespace);

        /// <summary>
        /// GetTheme copies this name and value onto the dictionary root when font resources exist,
        /// so the sys primitives it writes have a declared prefix.
        /// </summary>
        static readonly XAttribute CoreNamespaceAttribute = new XAttribute(XNamespace.Xmlns + "sys", CoreNamespace);

        /// <summary>
        /// Maps a font attribute's local name to the sys primitive type of its generated resource.
        /// It also decides which style setters point at a generated resource and which carry a
        /// literal value.
        /// </summary>
        static readonly Dictionary<string, string> KnownBaseFontAttributesTypes = new Dictionary<string, string>();

        /// <summary>
        /// Runs once before the first use of the class, so the table is complete before any method
        /// reads it.
        /// </summary>
        static ThemeUtils()
        {
            KnownBaseFontAttributesTypes.Add("FontFamily", "String");
            KnownBaseFontAttributesTypes.Add("FontSize", "Double");
            KnownBaseFontAttributesTypes.Add("FontWeight", "String");
            KnownBaseFontAttributesTypes.Add("FontStretch", "String");
            KnownBaseFontAttributesTypes.Add("FontStyle", "String");
        }

        /// <summary>
        /// When there is a current request, joins the content root with the request path (leading
        /// slash removed) and takes the parent directory. For example, a request path of
        /// "/themes/Get" gives the content root's "themes" folder. Without a request context, it
        /// falls back to the process's current directory.
        /// </summary>
        private static string WebPhysicalPath
        {
            get 
            {
                if (DecisionsApplicationContext.Current != null)
                    return Directory.GetParent(Path.Combine(BaseDirectoryConstant.ContentRootDirectory, DecisionsApplicationContext.Current.Request.Path.Value.TrimStart('/'))).FullName;
                else
                    return Directory.GetCurrentDirectory();
            }
        }

        /// <summary>
        /// Returns a Themes element with one Theme child per distinct name. File themes come first,
        /// with IsDefault ones moved to the front. Service theme names follow, and the
        /// server-cached default name is moved to the very front. Trace: file A, B (IsDefault),
        /// service C, cached default C gives names [B, A, C] and output C, B, A.
        /// </summary>
        public static XElement GetAvailableThemes()
        {
            string path = string.Format("{0}/{1}", WebPhysicalPath, "themes.xml");
            XElement availableThemes = new XElement("Themes");

            //RP-36706
            List<string> themeNames = new List<string>();
            // XElement.Load throws if themes.xml is missing. Each top-level element is one theme.
            foreach (var element in XElement.Load(path).Elements())
            {
                // Every theme element in themes.xml must have a Name attribute, otherwise reading
                // Value throws.
                var themeName = element.Attribute(NAME_ATTRIBUTE).Value;
                // Convert.ToBoolean accepts only "True" or "False" in any case; an IsDefault
                // attribute with another value throws.
                bool isDefault = element.Attribute(IS_DEFAULT_ATTRIBUTE) != null && Convert.ToBoolean(element.Attribute(IS_DEFAULT_ATTRIBUTE).Value);

                if (isDefault)
                    themeNames.Insert(0, themeName);
                else
                    themeNames.Add(themeName);
            }
            var context = UserContextHolder.GetCurrent();
            var themeService = ServiceHolder.ThemeService;
            // Can be null, in which case no theme is moved to the front by the check below.
            string defaultService = ServerCache.GetDefaultTheme();

            // Service names are appended after all file names, so on a name clash the file entry
            // is the one kept.
            themeNames.AddRange(themeService.GetThemeNames(context));

            foreach (var themeName in themeNames)
            {
                XElement theme = new XElement("Theme");
                theme.SetAttributeValue(NAME_ATTRIBUTE, themeName);

                // Only the name equal to the cached default is moved to the front; the file's
                // IsDefault flag matters only for the initial ordering.
                bool isDefault = defaultService != null && defaultService == themeName;

                // The duplicate check runs before the front insertion, so a repeated name is
                // dropped and a later duplicate of the default cannot move again.
                if (availableThemes.Elements().Any(t => (string)t.Attribute(NAME_ATTRIBUTE) == themeName))
                    continue;

                if (isDefault)
                    availableThemes.AddFirst(theme);
                else
                    availableThemes.Add(theme);
            }

			return availableThemes;
        }

        /// <summary>
        /// Builds the ResourceDictionary for one theme. Fragment resources are collected per
        /// category, service ThemeData is overlaid, then derived resources are added:
        /// SolidColorBrushes for colors, font primitives and label styles, and brush aliases. The
        /// lists are written in an order that puts referenced resources ahead of the resources that
        /// reference them through StaticResource. A Timestamp string goes first.
        /// </summary>
        public static XElement GetTheme(string themeName)
        {
            // Resource Lists
            var colorResources = new List<Pair>(1);
            var iconResources = new List<Pair>(1);
            var gradientResources = new List<Pair>(1);
            var fontElementResources = new List<Pair>(1);
            var fontResources = new List<Pair>(1);
            var shapeResources = new List<Pair>(1);
            var imageResources = new List<Pair>(1);
            // Receives only service defaults whose key is not already a shape resource, and is
            // written last.
            var defaults = new List<Pair>(1);

            //Get the theme collection
            var context = UserContextHolder.GetCurrent();
            var themeService = ServiceHolder.ThemeService;
            ThemeData themeData = null;

            string serverPath = Path.Combine(WebPhysicalPath, "themes.xml");
            // GetThemes builds new Theme objects on every call, so the fragment insertion below
            // changes only this call's copy.
            var themes = GetThemes(serverPath);
            var theme = themes.FirstOrDefault(t => t.Name == themeName);

            if (theme != null)
            {
                if (!theme.IsDefault)
                {
                    // Default fragments go first, so the theme's own fragments, processed later,
                    // replace any key they share. themes.xml must mark a theme IsDefault,
                    // otherwise FirstOrDefault returns null and reading Fragments throws.
                    theme.Fragments.InsertRange(0, themes.FirstOrDefault(t => t.IsDefault).Fragments);
                }
            }
            else
            {
                // if we didn't find a theme from the themes.xml file, get it from the service
                theme = themes.FirstOrDefault(t => t.IsDefault);
                // Service data is loaded only for names not found in themes.xml; it is laid over
                // the default theme's fragment resources below.
                themeData = themeService.GetThemeDataByName(context, themeName);
            }

            // Create the base css file
            XElement css = ResourceDictionaryElement;

            // to determine the timestamp
            DateTime? timestamp = null;
            // The service timestamp is the starting point; any fragment file written later raises
            // it.
            if (themeData != null)
                timestamp = themeData.Timestamp;

            // Build the css
            if (theme != null)
            {
                // go through the active theme first and add those fragments first
                foreach (Fragment fragment in theme.Fragments)
                {
                    // Fragment paths are relative to the web physical path and joined with a
                    // forward slash.
                    string path = string.Format("{0}/{1}", WebPhysicalPath, fragment.Path);
                    DateTime fragmentDateTime = File.GetLastWriteTimeUtc(path);
                    // An unset timestamp compares as DateTime.MinValue, so the first fragment's
                    // write time sets it.
                    if (fragmentDateTime > timestamp.GetValueOrDefault())
                    {
                        timestamp = File.GetLastWriteTimeUtc(path);
                    }

                    // The file is loaded before its type is checked, so even a fragment of an
                    // unhandled type must be readable XML.
                    XElement categoryresources = XElement.Load(path);

                    // Establish which list we will put these resources into.
                    // This needs to be done so defaults can be added after the default theme
                    List<Pair> fragmentResourceTarget = null;

                    // Brushes fragments match none of these branches. They are skipped here and
                    // read only as alias files further down.
                    if (fragment.Type == FragmentType.Colors)
                        fragmentResourceTarget = colorResources;
                    else if (fragment.Type == FragmentType.Icons)
                        fragmentResourceTarget = iconResources;
                    else if (fragment.Type == FragmentType.Gradients)
                        fragmentResourceTarget = gradientResources;
                    else if (fragment.Type == FragmentType.Fonts)
                        fragmentResourceTarget = fontResources;
                    else if (fragment.Type == FragmentType.Shapes)
                        fragmentResourceTarget = shapeResources;
                    else if (fragment.Type == FragmentType.Images)
                        fragmentResourceTarget = imageResources;

                    if (fragmentResourceTarget == null)
                        continue; // this fragment is unknown

                    // Merge any custom namespace attributes that may be used into this code
                    foreach (XAttribute a in categoryresources.Attributes().Where(a => !IgnorableNamespaces.Contains(a.Value)))
                    {
                        css.SetAttributeValue(a.Name, a.Value);
                    }

                    // Go through each fragment and make sure there are no duplicates
                    // If there are, the default theme gets overruled
                    foreach (var element in GetKeyedElements(categoryresources))
                    {
                        // Keys are compared by attribute value only, so a plain Key and an x:Key
                        // with the same text count as the same resource.
                        Pair resource = fragmentResourceTarget.FirstOrDefault(item => ((XAttribute)item.First).Value.Equals(((XAttribute)element.First).Value));

                        // Only sys:String resources can hold a "file:" reference to rewrite.
                        var cleanupResource = XName.Get("String", CoreNamespace.NamespaceName);
                        if (((XElement)element.Second).Name.Equals(cleanupResource))
                        {
                            // Patching happens before the duplicate check, so both new entries and
                            // overriding entries end up with resolved URLs.
                            PatchResourcePath(theme, fragment.Path, (XElement)element.Second);
                        }

                        // The first occurrence fixes the position and a later one replaces only
                        // the element. For example, if the default fragment defines C-Blue and the
                        // theme redefines it, the theme's element sits in the default's slot.
                        if (resource == null) // not seen yet so move along
                        {
                            fragmentResourceTarget.Add(element);
                        }
                        else
                        {
                            // name are the same so overrule it
                            resource.Second = element.Second;
                        }
                    }
                }
            }

            // Service colors, gradients and images are added or replace existing keys. Fonts only
            // replace existing keys, and defaults replace a shape with the same key or go to the
            // defaults list. Images and Defaults may be null and are treated as empty.
            if (themeData != null)
            {
                foreach (var color in themeData.Colors)
                {
                    // Matching uses ordinal string equality on the key value.
                    Pair resource = colorResources.Where(pair => ((XAttribute)pair.First).Value == color.Name).FirstOrDefault();
                    if (resource == null)
                    {
                        resource = new Pair
                        {
                            First = GetAttributeForKey(color.Name),
                            Second = GetElementForThemeColor(color)
                        };
                        colorResources.Add(resource);
                    }
                    else
                    {
                        resource.Second = GetElementForThemeColor(color);
                    }
                }

                foreach (var gradient in themeData.Gradients)
                {
                    Pair resource = gradientResources.Where(pair => ((XAttribute)pair.First).Value == gradient.Name).FirstOrDefault();
                    if (resource == null)
                    {
                        resource = new Pair
                        {
                            First = GetAttributeForKey(gradient.Name),
                            Second = GetElementForThemeGradient(gradient)
                        };
                        gradientResources.Add(resource);
                    }
                    else
                    {
                        resource.Second = GetElementForThemeGradient(gradient);
                    }
                }

                // A service font whose name does not already come from a font fragment is ignored,
                // because there is no existing element whose attributes it could supply.
                foreach (var font in themeData.Fonts)
                {
                    Pair resource = fontResources.Where(pair => ((XAttribute)pair.First).Value == font.Name).FirstOrDefault();
                    if (resource != null)
                    {
                        resource.Second = GetElementForThemeFont(font);
                    }
                }

                foreach (var image in themeData.Images ?? new ThemeImage[0])
                {
                    Pair resource = imageResources.Where(pair => ((XAttribute)pair.First).Value == image.Name).FirstOrDefault();
                    if (resource == null)
                    {
                        resource = new Pair
                        {
                            First = GetAttributeForKey(image.Name),
                            Second = GetElementForThemeImage(image)
                        };
                        imageResources.Add(resource);
                    }
                    else
                    {
                        resource.Second = GetElementForThemeImage(image);
                    }
                }

                // A default with the same key as a shape resource replaces that shape in place.
                // Otherwise it goes to the separate defaults list, which is written after images.
                foreach (var def in themeData.Defaults ?? new ThemeDefault[0])
                {
                    Pair resource = shapeResources.Where(pair => ((XAttribute)pair.First).Value == def.Name).FirstOrDefault();
                    if (resource == null)
                    {
                        resource = new Pair
                        {
                            First = GetAttributeForKey(def.Name),
                            Second = GetElementForThemeDefault(def)
                        };
                        defaults.Add(resource);
                    }
                    else
                    {
                        resource.Second = GetElementForThemeDefault(def);
                    }
                }
            }

            // for colors, check to see if there is a SolidColorBrush primitive that already exists. If it does, we can 
            // ignore it. The old code did this in the client, but that's terrible. We're going to apply the fix here
            // RP-37633
            foreach (var color in colorResources)
            {
                // GetSolidColorBrush reads the x:Key attribute specifically, so a color element
                // keyed only by a plain Key attribute cannot be converted.
                var brush = GetSolidColorBrush((XElement)color.Second);
                if (brush != null)
                {
                    // The brush's own x:Key attribute serves as the lookup key, so later alias and
                    // brush lookups find it by the S- name.
                    Pair resource = new Pair
                    {
                        First = brush.Attribute(KeyNamespace + KEY_ATTRIBUTE),
                        Second = brush
                    };

                    gradientResources.Add(resource);
                }
            }

            // Font parts become sys:String or sys:Double elements, which need the sys prefix
            // declared on the root.
            if (fontResources.Count > 0)
            {
                // you need to add in the namespace now
                if (!css.Attributes().Contains(CoreNamespaceAttribute))
                    css.SetAttributeValue(CoreNamespaceAttribute.Name, CoreNamespaceAttribute.Value);
            }


            // this is where we go through the font elements and generate resources for each "known" type
            // experience versus the wpf implementation:
            // the wpf implementation has used most of the known properties of a font (e.g. Foreground, LineHeight, etc) in their build process.
            // this will only include ones that returns their default value.
            // i think the only way to get around that is to get the properties in the themes.xml file as well so we can find the default in them.
            foreach (var font in fontResources)
            {
                // Font elements themselves are never written to the dictionary. Only their
                // expanded parts (primitives, plus a Style for labels) are. Both helpers look for
                // the unqualified Key attribute, which is what GetElementForThemeFont produces.
                XElement fontElement = (XElement)font.Second;

                XElement[] fontElementsResources = GenerateFontElements(fontElement);
                XElement fontStyleResource = GetFontStyle((XElement)font.Second);

                foreach (XElement element in fontElementsResources)
                {
                    // Generated font parts always carry an x:Key from GetAttributeForKey, so this
                    // lookup finds it.
                    string key = element.Attribute(KeyNamespace + KEY_ATTRIBUTE).Value;
                    var resource = fontElementResources.Where(pair => ((XAttribute)pair.First).Value == key).FirstOrDefault();
                    if (resource == null)
                    {
                        resource = new Pair()
                        {
                            First = element.Attribute(KeyNamespace + KEY_ATTRIBUTE),
                            Second = element
                        };
                        fontElementResources.Add(resource);
                    }
                    else
                    {
                        resource.Second = element;
                    }
                }

                if (fontStyleResource != null)
                {
                    string key = fontStyleResource.Attribute(KeyNamespace + KEY_ATTRIBUTE).Value;
                    var resource = shapeResources.Where(pair => ((XAttribute)pair.First).Value == key).FirstOrDefault();
                    if (resource == null)
                    {
                        resource = new Pair()
                        {
                            First = fontStyleResource.Attribute(KeyNamespace + KEY_ATTRIBUTE),
                            Second = fontStyleResource
                        };
                        // Front insertion puts styles ahead of shape resources. With several
                        // labels, each new style goes before the previous one, so styles end up in
                        // reverse font order.
                        shapeResources.Insert(0, resource);
                    }
                    else // RP-28113.  styles need to go before anything that uses them
                    {
                        resource.Second = fontStyleResource;
                    }
                }
            }

            
            // add in the aliases now
            // they can only be added after
            if (theme != null)
            {
                // we are looking for brushes here
                foreach (var brushFragment in theme.Fragments.Where(f => f.Type == FragmentType.Brushes))
                {
                    // Each alias entry copies an existing brush under a new key. Only targets
                    // already in gradientResources can be aliased: fragment gradients,
                    // color-derived S- brushes and service gradients. Aliases with a missing
                    // target are skipped.
                    foreach (var alias in GetAliases(brushFragment))
                    {
                        string resourceKey = alias.Value;
                        // Alias values naming a colour key ("C-...") are redirected to the brush
                        // key built for that colour ("S-..."), because a colour is not a brush.
                        // Only the leading "C" is swapped, so a key such as "C-Cyan" becomes
                        // "S-Cyan".
                        if (resourceKey.StartsWith("C"))
                            resourceKey = "S" + resourceKey.Substring(1);

                        Pair existingResource = gradientResources.FirstOrDefault(p => ((XAttribute)p.First).Value.Equals(resourceKey));
                        if (existingResource != null)
                        {
                            // The new attribute is only the pair's lookup key; the copied element
                            // gets its key by changing its own x:Key value on the next lines.
                            XAttribute aliasAttribute = GetAttributeForKey(alias.Key);
                            // The copy constructor makes a deep copy, so changing the key leaves
                            // the source brush untouched.
                            XElement newValue = new XElement((XElement)existingResource.Second);
                            newValue.Attribute(KeyNamespace + KEY_ATTRIBUTE).Value = alias.Key;

                            gradientResources.Add(new Pair()
                            {
                                First = aliasAttribute,
                                Second = newValue
                            });
                        }
                    }
                }
            }

            // Each service brush becomes a copy of its target brush keyed
            // Category.Control.Property. For example, Category "Form", Control "Button", Property
            // "Background" gives "Form.Button.Background". Color is checked before Gradient, so
            // Color wins when both are set.
            if (themeData != null)
            {
                // go through the brushes and create the alias
                foreach (var brush in themeData.Brushes)
                {
                    //build up the brush key
                    string mappingKeyString = string.Format("{0}.{1}.{2}", brush.Category, brush.Control, brush.Property);

                    Pair existingResource = null;

                    if (brush.Color != null)
                    {
                        string key = brush.Color;
                        // Same "C" to "S" mapping as for fragment aliases: a colour key becomes
                        // the brush key built from it, and only the leading "C" is replaced.
                        if (key.StartsWith("C"))
                            key = "S" + key.Substring(1);

                        // After the C to S mapping, the key finds the SolidColorBrush generated
                        // from that color in the loop above.
                        existingResource = gradientResources.FirstOrDefault(p => ((XAttribute)p.First).Value.Equals(key));
                    }
                    else if (brush.Gradient != null)
                    {
                        string key = brush.Gradient;
                        existingResource = gradientResources.FirstOrDefault(p => ((XAttribute)p.First).Value.Equals(key));
                    }

                    if (existingResource != null)
                    {
                        // add the brush key to this
                        XAttribute aliasAttribute = new XAttribute(KEY_ATTRIBUTE, mappingKeyString);
                        XElement newValue = new XElement((XElement)existingResource.Second);
                        newValue.Attribute(KeyNamespace + KEY_ATTRIBUTE).Value = mappingKeyString;

                        // RP-28049 - overrule the existing
                        Pair existingReplacement = gradientResources.Where(p => ((XAttribute)p.First).Value.Equals(mappingKeyString)).FirstOrDefault();
                        // A mapping key already produced by a fragment alias or an earlier service
                        // brush is replaced in place rather than duplicated.
                        if (existingReplacement != null)
                        {
                            existingReplacement.Second = newValue;
                        }
                        else
                        {
                            gradientResources.Add(new Pair()
                            {
                                First = aliasAttribute,
                                Second = newValue
                            });
                        }
                    }
                }
            }

            // Add resources to the css root element
            foreach (Pair resource in colorResources)
            {
                // Output order is colors, icons, brushes and gradients, font primitives, shapes
                // with styles in front, images, then defaults. In XAML a StaticResource must be
                // declared earlier in the dictionary, and this order keeps colors ahead of brushes
                // and font primitives ahead of styles.
                css.Add(resource.Second);
            }

            foreach (Pair resource in iconResources)
            {
                css.Add(resource.Second);
            }

            foreach (Pair resource in gradientResources)
            {
                css.Add(resource.Second);
            }

            foreach (Pair resource in fontElementResources)
            {
                css.Add(resource.Second);
            }

            foreach (Pair resource in shapeResources)
            {
                css.Add(resource.Second);
            }

            foreach (Pair resource in imageResources)
            {
                css.Add(resource.Second);
            }

            foreach (Pair item in defaults)
            {
                css.Add(item.Second);
            }

            // add the timestamp resource
            css.AddFirst(GenerateThemeTimestamp(timestamp));

            // response with the css
            return css;
        }

        /// <summary>
        /// Repeats GetTheme's theme resolution and timestamp rule without loading the fragment
        /// contents, so the returned string matches the Timestamp resource GetTheme would produce
        /// for the same files and service data. With no service data and no fragments the result is
        /// DateTime.MinValue formatted with the current culture.
        /// </summary>
        public static string GetThemeTimestamp(string themeName)
        {
            //Get the theme collection
            var context = UserContextHolder.GetCurrent();
            var themeService = ServiceHolder.ThemeService;
            ThemeData themeData = null;

            string serverPath = Path.Combine(WebPhysicalPath, "themes.xml");
            var themes = GetThemes(serverPath);
            var theme = themes.FirstOrDefault(t => t.Name == themeName);

            if (theme != null)
            {
                if (!theme.IsDefault)
                {
                    theme.Fragments.InsertRange(0, themes.FirstOrDefault(t => t.IsDefault).Fragments);
                }
            }
            else
            {
                // if we didn't find a theme from the themes.xml file, get it from the service
                theme = themes.FirstOrDefault(t => t.IsDefault);
                themeData = themeService.GetThemeDataByName(context, themeName);
            }

            // to determine the timestamp
            DateTime? timestamp = null;
            if (themeData != null)
                timestamp = themeData.Timestamp;

            // Build the css
            if (theme != null)
            {
                foreach (Fragment fragment in theme.Fragments)
                {
                    string path = string.Format("{0}/{1}", WebPhysicalPath, fragment.Path);
                    DateTime fragmentDateTime = File.GetLastWriteTimeUtc(path);
                    if (fragmentDateTime > timestamp.GetValueOrDefault())
                    {
                        timestamp = File.GetLastWriteTimeUtc(path);
                    }

                }
            }

            return timestamp.GetValueOrDefault().ToString();
        }

        /// <summary>
        /// Builds a Theme element that groups resources under child elements named after their
        /// category, instead of a flat dictionary. Only fragments flagged UseInDefinition are read,
        /// Brushes fragments are kept as a category, and no file paths are patched. No derived
        /// brushes, font primitives, styles or timestamp are added.
        /// </summary>
        public static XElement GetThemeDefinition(string themeName)
        {
            var colorResources = new List<Pair>();
            var iconResources = new List<Pair>();
            var gradientResources = new List<Pair>();
            var fontResources = new List<Pair>();
            var brushResources = new List<Pair>();
            var imageResources = new List<Pair>();
            var shapeResources = new List<Pair>();


            //Get the theme collection
            var context = UserContextHolder.GetCurrent();
            var themeService = ServiceHolder.ThemeService;
            ThemeData themeData = null;

            string serverPath = Path.Combine(WebPhysicalPath, "themes.xml");
            var themes = GetThemes(serverPath);
            var theme = themes.FirstOrDefault(t => t.Name == themeName);

            if (theme != null)
            {
                if (!theme.IsDefault)
                {
                    theme.Fragments.InsertRange(0, themes.FirstOrDefault(t => t.IsDefault).Fragments);
                }
            }
            else
            {
                // if we didn't find a theme from the themes.xml file, get it from the service
                theme = themes.FirstOrDefault(t => t.IsDefault);
                themeData = themeService.GetThemeDataByName(context, themeName);
            }

            // for theme definition we will just create a new css file
            XElement root = new XElement(RootNamespace + "Theme");
            root.Add(ThemesNamespaceAttribute);

            // now go through the fragments and create resources to build from
            if (theme != null)
            {
                // Fragments without a UseInDefinition attribute default to false in
                // GetFragmentsFromThemeElement, so they are left out of the definition.
                foreach (Fragment fragment in theme.Fragments.Where(f => f.UseInThemeDefinition))
                {
                    List<Pair> themeDefinitionAssignmentTarget = null;

                    // Unlike GetTheme, Brushes fragments are collected here, so brush assignments
                    // appear in the definition.
                    if (fragment.Type == FragmentType.Colors)
                        themeDefinitionAssignmentTarget = colorResources;
                    else if (fragment.Type == FragmentType.Icons)
                        themeDefinitionAssignmentTarget = iconResources;
                    else if (fragment.Type == FragmentType.Gradients)
                        themeDefinitionAssignmentTarget = gradientResources;
                    else if (fragment.Type == FragmentType.Fonts)
                        themeDefinitionAssignmentTarget = fontResources;
                    else if (fragment.Type == FragmentType.Brushes)
                        themeDefinitionAssignmentTarget = brushResources;
                    else if (fragment.Type == FragmentType.Images)
                        themeDefinitionAssignmentTarget = imageResources;
                    else if (fragment.Type == FragmentType.Shapes)
                        themeDefinitionAssignmentTarget = shapeResources;

                    if (themeDefinitionAssignmentTarget == null)
                        continue; // this fragment is unknown

                    // Here the file is loaded only after its type is known to be handled.
                    string path = string.Format("{0}/{1}", WebPhysicalPath, fragment.Path);

                    XElement categoryresources = XElement.Load(path);

                    // copy in any custom namespaces that we might be using
                    foreach (XAttribute a in categoryresources.Attributes().Where(a => !IgnorableNamespaces.Contains(a.Value)))
                    {
                        root.SetAttributeValue(a.Name, a.Value);
                    }

                    // Go through each fragment and add to the right dictionary
                    // Only one instance of each color/gradient/font can exist. If a fragment defines one that already exists
                    // in a previous fragment, it will overrule it
                    foreach (var element in GetKeyedElements(categoryresources))
                    {
                        // Same first-position, last-value rule as GetTheme: a later fragment's
                        // element replaces an earlier one with the same key in place.
                        Pair resource = themeDefinitionAssignmentTarget.FirstOrDefault(item => ((XAttribute)item.First).Value.Equals(((XAttribute)element.First).Value));

                        if (resource == null) // not seen yet so move along
                        {
                            themeDefinitionAssignmentTarget.Add(element);
                        }
                        else
                        {
                            // name are the same so overrule it
                            resource.Second = element.Second;
                        }
                    }
                }
            }

            if (themeData != null)
            {
                // we need to go through the themeData elements and make sure they are also created
                foreach (var color in themeData.Colors ?? new ThemeColor[0])
                {
                    Pair resource = colorResources.Where(pair => ((XAttribute)pair.First).Value == color.Name).FirstOrDefault();
                    if (resource == null)
                    {
                        resource = new Pair
                        {
                            First = GetAttributeForKey(color.Name),
                            Second = GetElementForThemeColor(color)
                        };
                        colorResources.Add(resource);
                    }
                    else
                    {
                        resource.Second = GetElementForThemeColor(color);
                    }
                }

                foreach (var gradient in themeData.Gradients ?? new ThemeGradient[0])
                {
                    Pair resource = gradientResources.Where(pair => ((XAttribute)pair.First).Value == gradient.Name).FirstOrDefault();
                    if (resource == null)
                    {
                        resource = new Pair
                        {
                            First = GetAttributeForKey(gradient.Name),
                            Second = GetElementForThemeGradient(gradient)
                        };
                        gradientResources.Add(resource);
                    }
                    else
                    {
                        resource.Second = GetElementForThemeGradient(gradient);
                    }
                }

                foreach (var font in themeData.Fonts ?? new ThemeFont[0])
                {
                    Pair resource = fontResources.Where(pair => ((XAttribute)pair.First).Value == font.Name).FirstOrDefault();
                    if (resource != null)
                    {
                        resource.Second = GetElementForThemeFont(font);
                    }
                }

                // Service brushes replace only keys that a Brushes fragment already defines, and
                // the keys must match the Category.Control.Property form. The replacement element
                // comes from GetElementForThemeBrush.
                foreach (var brush in themeData.Brushes ?? new ThemeBrush[0])
                {
                    string brushKey = string.Format("{0}.{1}.{2}", brush.Category, brush.Control, brush.Property);

                    Pair resource = brushResources.Where(pair => ((XAttribute)pair.First).Value == brushKey).FirstOrDefault();
                    if (resource != null)
                    {
                        resource.Second = GetElementForThemeBrush(brush);
                    }
                }

                foreach (var image in themeData.Images ?? new ThemeImage[0])
                {
                    Pair resource = imageResources.Where(pair => ((XAttribute)pair.First).Value == image.Name).FirstOrDefault();
                    if (resource == null)
                    {
                        resource = new Pair
                        {
                            First = GetAttributeForKey(image.Name),
                            Second = GetElementForThemeImage(image)
                        };
                        imageResources.Add(resource);
                    }
                    else
                    {
                        resource.Second = GetElementForThemeImage(image);
                    }
                }

                foreach (var def in themeData.Defaults ?? new ThemeDefault[0])
                {
                    Pair resource = shapeResources.Where(pair => ((XAttribute)pair.First).Value == def.Name).FirstOrDefault();
                    if (resource == null)
                    {
                        resource = new Pair
                        {
                            First = GetAttributeForKey(def.Name),
                            Second = GetElementForThemeDefault(def)
                        };
                        shapeResources.Add(resource);
                    }
                    else
                    {
                        resource.Second = GetElementForThemeDefault(def);
                    }
                }
            }

            // we need to go through the resources and add them as elements now
            // color
            if (colorResources.Count > 0)
            {
                // The element name is the enum member name, for example "Colors", in the
                // presentation namespace. Empty categories produce no element.
                XElement colorElement = new XElement(RootNamespace + FragmentType.Colors.ToString());
                foreach (Pair resour in colorResources)
                {
                    colorElement.Add(resour.Second);
                }
                root.Add(colorElement);
            }

            // icon
            if (iconResources.Count > 0)
            {
                XElement iconElement = new XElement(RootNamespace + FragmentType.Icons.ToString());
                foreach (Pair resour in iconResources)
                {
                    iconElement.Add(resour.Second);
                }
                root.Add(iconElement);
            }

            // gradientElement
            if (gradientResources.Count > 0)
            {
                XElement gradientElement = new XElement(RootNamespace + FragmentType.Gradients.ToString());
                foreach (Pair resour in gradientResources)
                {
                    gradientElement.Add(resour.Second);
                }
                root.Add(gradientElement);
            }

            // font
            if (fontResources.Count > 0)
            {
                XElement fontElement = new XElement(RootNamespace + FragmentType.Fonts.ToString());
                foreach (Pair resour in fontResources)
                {
                    fontElement.Add(resour.Second);
                }
                root.Add(fontElement);
            }

            // brushes
            if (brushResources.Count > 0)
            {
                // Brush entries keep fragment order, with service overrides sitting in the slot of
                // the fragment entry they replace.
                var brushElement = new XElement(RootNamespace + FragmentType.Brushes.ToString());
                foreach (Pair resour in brushResources)
                {
                    // Definition copies of service defaults are appended to the shapes list, so
                    // they are written under the Defaults element, and a default only overrides
                    // when its key already came from a shapes fragment.
                    brushElement.Add(resour.Second);
                }
                root.Add(brushElement);
            }

            // images
            if (imageResources.Count > 0)
            {
                var imageElement = new XElement(RootNamespace + FragmentType.Images.ToString());
                foreach (Pair resour in imageResources)
                {
                    imageElement.Add(resour.Second);
                }
                root.Add(imageElement);
            }

            // defaults
            if (shapeResources.Count > 0)
            {
                // Holds shape resources and service defaults together, since in this method
                // defaults are merged into shapeResources.
                var defaultElement = new XElement(RootNamespace + "Defaults");
                foreach (Pair resour in shapeResources)
                {
                    defaultElement.Add(resour.Second);
                }
                root.Add(defaultElement);
            }

            return root;
        }

        /// <summary>
        /// Given a theme and a resource key, returns the resource that is matching the key.
        /// </summary>
        /// <param name="themePath"></param>
        /// <param name="resourceKey"></param>
        /// <returns></returns>
        public static string GetThemeResourceUrl(string themePath, string resourceKey)
        {
            // Searches only the default theme's icon fragments flagged UseInDefinition, in
            // fragment order, and returns the first element whose key matches. A matching "file:"
            // value is patched with themePath as the server root. Returns null if there is no
            // default theme or no match. Patching still reads the scheme and host from the current
            // request.
            string serverPath = Path.Combine(themePath, "themes.xml");
            var themes = GetThemes(serverPath);
            Theme theme = themes.FirstOrDefault(t => t.IsDefault);

            if (theme != null)
            {
                // we are looking for icons here
                foreach (var iconFragment in theme.Fragments.Where(f => f.UseInThemeDefinition && f.Type == FragmentType.Icons))
                {
                    // Go through each fragment and make sure there are no duplicates
                    // If there are, the default theme gets overruled
                    string path = string.Format("{0}/{1}", themePath, iconFragment.Path);
                    // Fragment paths are joined to the supplied themePath, not to WebPhysicalPath.
                    XElement categoryresources = XElement.Load(path);
                    foreach (var element in GetKeyedElements(categoryresources))
                    {
                        if (((XAttribute)element.First).Value.Equals(resourceKey))
                        {
                            PatchResourcePath(theme, iconFragment.Path, (XElement)element.Second, themePath);
                            return ((XElement)element.Second).Value;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Produces one Theme per top-level element of the file. Missing Name or Path become null,
        /// and a missing IsDefault means false. XmlConvert accepts "true", "false", "1" and "0".
        /// Names are not deduplicated, so lookups by name get the first match.
        /// </summary>
        static List<Theme> GetThemes(string themeFilePath)
        {
            List<Theme> themesByName = new List<Theme>(1);

            foreach (var element in XElement.Load(themeFilePath).Elements())
            {
                //get the info for the theme
                themesByName.Add(new Theme
                {
                    Name = element.Attribute(NAME_ATTRIBUTE) != null ? element.Attribute(NAME_ATTRIBUTE).Value : null,
                    Path = element.Attribute(PATH_ATTRIBUTE) != null ? element.Attribute(PATH_ATTRIBUTE).Value : null,
                    IsDefault = element.Attribute(IS_DEFAULT_ATTRIBUTE) != null ? XmlConvert.ToBoolean(element.Attribute(IS_DEFAULT_ATTRIBUTE).Value) : false,
                    Fragments = new List<Fragment>(GetFragmentsFromThemeElement(element))
                });
            }
            
            return themesByName;
        }

        /// <summary>
        /// Fragments are the grandchildren of the theme element, so the name of the grouping child
        /// is not checked. The theme needs a Path attribute and each fragment needs Path and Type,
        /// otherwise reading Value throws. Type is parsed without regard to case and an unknown
        /// name throws. For example, theme Path "themes/dark" and fragment Path "colors.xml" give
        /// themes/dark joined with colors.xml.
        /// </summary>
        static IEnumerable<Fragment> GetFragmentsFromThemeElement(XElement themeElement)
        {
            List<Fragment> fragments = new List<Fragment>();
            
            //get the fragements
            foreach (XElement fragment in themeElement.Elements().Elements())
            {
                fragments.Add(new Fragment
                {
                    Path = Path.Combine(themeElement.Attribute(PATH_ATTRIBUTE).Value, fragment.Attribute(PATH_ATTRIBUTE).Value),
                    Type = (FragmentType)Enum.Parse(typeof(FragmentType), fragment.Attribute(TYPE_ATTRIBUTE).Value, true),
                    Name = fragment.Attribute(NAME_ATTRIBUTE) == null? null : fragment.Attribute(NAME_ATTRIBUTE).Value,
                    DependsOn = fragment.Attribute(DEPENDS_ON_ATTRIBUTE) == null ? null : fragment.Attribute(DEPENDS_ON_ATTRIBUTE).Value,
                    UseInThemeDefinition = fragment.Attribute(USE_IN_DEFINITION_ATTRIBUTE) != null ? XmlConvert.ToBoolean(fragment.Attribute(USE_IN_DEFINITION_ATTRIBUTE).Value) : false
                });
            }

            return fragments;
        }

        /// <summary>
        /// Lazily yields each direct child that has an attribute whose local name is "key" in any
        /// case and any namespace, so x:Key and a plain Key both qualify. The key attribute becomes
        /// First and the element becomes Second. Children without a key are skipped.
        /// </summary>
        static IEnumerable<Pair> GetKeyedElements(XElement root)
        {
            foreach (var element in root.Elements())
            {
                XAttribute keyAttribute = element.Attributes()
                    .FirstOrDefault(a => a.Name.LocalName.ToLower() == "key");

                if (keyAttribute != null)
                {
                    yield return new Pair(keyAttribute, element);
                }
            }
        }

        /// <summary>
        /// Reads an alias file whose children each carry unqualified Key and Value attributes. A
        /// repeated Key makes Dictionary.Add throw, and a missing attribute throws when its Value
        /// is read.
        /// </summary>
        static IDictionary<string, string> GetAliases(Fragment fragment)
        {
            Dictionary<string, string> aliases = new Dictionary<string, string>();

            //get the category resources
            string path = string.Format("{0}/{1}", WebPhysicalPath, fragment.Path);

            foreach (var alias in XElement.Load(path).Elements())
            {
                aliases.Add(
                    alias.Attribute(KEY_ATTRIBUTE).Value,
                    alias.Attribute(VALUE_ATTRIBUTE).Value);
            }

            return aliases;
        }

        /// <summary>
        /// Rewrites a "file:" value into an absolute URL. It checks the theme's root folder first,
        /// then the fragment's own folder, and clears the value when neither folder has the file.
        /// For example, with theme Path "themes/dark" and fragment "themes/dark/icons/icons.xml",
        /// the value "file:save.png" is looked for as themes/dark/save.png and then as
        /// themes/dark/icons/save.png under the server path.
        /// </summary>
        static void PatchResourcePath(Theme theme, string path, XElement element, string serverPath = null)
        {
            if (string.IsNullOrEmpty(path))
                return;

            if (element == null)
                return;

            if (element.Value == null)
                return;

            if (!element.Value.StartsWith("file:"))
                return;

            if (string.IsNullOrEmpty(serverPath))
                serverPath = WebPhysicalPath;

            // Replace removes every occurrence of "file:", not only the leading one.
            string fileName = element.Value.Replace("file:", string.Empty);
            string themePath = Path.GetDirectoryName(path);
            string themeRootPath = theme.Path;

            string pathToTest = Path.Combine(Path.Combine(serverPath, themePath), fileName);
            string pathToThemeRoot = Path.Combine(Path.Combine(serverPath, themeRootPath), fileName);

            // The URL is built from the current request's scheme and host, so this requires a
            // request context; unlike WebPhysicalPath there is no fallback.
            UriBuilder builder = new UriBuilder(DecisionsApplicationContext.Current.Request.Scheme + "://" + DecisionsApplicationContext.Current.Request.Host);

            // before we assume that the file is in the same folder as whatever theme fragment foldr it's located in,
            // first see if it's in the root theme folder
            if (File.Exists(pathToThemeRoot))
            {
                // PathBase keeps the URL under the application's base path when it is hosted below
                // the site root.
                builder.Path = Path.Combine(DecisionsApplicationContext.Current.Request.PathBase.Value + "/", themeRootPath);
                builder.Path = Path.Combine(builder.Path, fileName);
                element.Value = builder.Uri.AbsoluteUri;
            }
            else if (File.Exists(pathToTest))
            {
                builder.Path = Path.Combine(DecisionsApplicationContext.Current.Request.PathBase.Value + "/", themePath);
                builder.Path = Path.Combine(builder.Path, fileName);
                element.Value = builder.Uri.AbsoluteUri;
            }
            else
            {
                // A reference to a file that is missing from both folders becomes an empty string,
                // so no broken path is sent to the client.
                element.Value = string.Empty;
            }
        }

        #region Utility Methods
        /// <summary>
        /// Every resource built here is keyed through this method with x:Key, except font and brush
        /// definition elements, which use a plain Key.
        /// </summary>
        static XAttribute GetAttributeForKey(string keyName)
        {
            return new XAttribute(KeyNamespace + KEY_ATTRIBUTE, keyName);
        }

        /// <summary>
        /// Color elements hold the color text as content, keyed by the theme color's name.
        /// </summary>
        static XElement GetElementForThemeColor(ThemeColor themeColor)
        {
            return new XElement(RootNamespace + "Color",
                GetAttributeForKey(themeColor.Name),
                themeColor.Color);
        }

        /// <summary>
        /// Images become sys:String resources whose content is the image Id, not a URL.
        /// </summary>
        static XElement GetElementForThemeImage(ThemeImage themeImage)
        {
            return new XElement(CoreNamespace + "String",
                GetAttributeForKey(themeImage.Name),
                themeImage.Id);
        }

        /// <summary>
        /// Defaults become sys:Double resources whose content is the value.
        /// </summary>
        static XElement GetElementForThemeDefault(ThemeDefault themeDefault)
        {
            return new XElement(CoreNamespace + "Double",
                GetAttributeForKey(themeDefault.Name),
                themeDefault.Value);
        }

        /// <summary>
        /// Any gradient type other than linear or solid yields null. Adding null to an XElement
        /// adds nothing, so that gradient produces no output element.
        /// </summary>
        static XElement GetElementForThemeGradient(ThemeGradient themeGradient)
        {
            if (themeGradient.GradientType == ThemeGradientType.LinearGradient)
            {
                return new XElement(RootNamespace + "LinearGradientBrush",
                    GetAttributeForKey(themeGradient.Name),
                    new XAttribute("StartPoint", themeGradient.StartPoint),
                    new XAttribute("EndPoint", themeGradient.EndPoint),
                    themeGradient.GetElementForThemeGradientBreak());
            }
            else if (themeGradient.GradientType == ThemeGradientType.SolidColor)
            {
                return new XElement(RootNamespace + "SolidColorBrush",
                    GetAttributeForKey(themeGradient.Name),
                    new XAttribute("Color", themeGradient.Color));
            }

            return null;
        }

        /// <summary>
        /// Builds a brush keyed "S" plus everything from the first dash of the color key onward.
        /// For example, "C-Blue" gives "S-Blue" and "Primary-Dark-1" gives "S-Dark-1". The brush's
        /// Color refers to the original key through StaticResource. A key without a dash yields
        /// null and no brush is added. The trailing null content is ignored.
        /// </summary>
        static XElement GetSolidColorBrush(XElement color)
        {
            // since Color is just a baseline style, we need to add a brush if this has a color
            string colorString = color.Attribute(KeyNamespace + KEY_ATTRIBUTE).Value;
            if (colorString.IndexOf("-") == -1) // all colors have "-", so this isn't a color
                return null;

            string brushKey = string.Format("S{0}", colorString.Substring(colorString.IndexOf("-")));
            return new XElement(RootNamespace + "SolidColorBrush",
                GetAttributeForKey(brushKey),
                new XAttribute("Color", string.Format("{{StaticResource {0}}}", colorString)),
                null);
        }

        /// <summary>
        /// Lazily turns each gradient break into a GradientStop with Offset and Color, in the order
        /// the breaks are stored.
        /// </summary>
        static IEnumerable<XElement> GetElementForThemeGradientBreak(this ThemeGradient themeGradient)
        {
            foreach (ThemeGradientBreak themeGradientBreak in themeGradient.Gradients)
            {
                yield return new XElement(RootNamespace + "GradientStop",
                    new XAttribute("Offset", themeGradientBreak.Offset),
                    new XAttribute("Color", themeGradientBreak.Color));
            }
        }

        /// <summary>
        /// Font elements use a plain Key attribute, which is what GenerateFontElements and
        /// GetFontStyle look for. Bold and Italic map to the Bold, Italic or Normal keywords, and a
        /// null Stretch becomes Normal.
        /// </summary>
        static XElement GetElementForThemeFont(ThemeFont themeFont)
        {
            // create the base font element
            XElement element = new XElement(RootNamespace + "Font",
                new XAttribute(KEY_ATTRIBUTE, themeFont.Name),
                new XAttribute("FontFamily", themeFont.FontName));
            
            element.Add(new XAttribute("FontSize", themeFont.Size));

            element.Add(new XAttribute("FontWeight", themeFont.Bold ? "Bold" : "Normal"));
            
            element.Add(new XAttribute("FontStyle", themeFont.Italic ? "Italic" : "Normal"));
            
            element.Add(new XAttribute("FontStretch", themeFont.Stretch != null ? themeFont.Stretch : "Normal"));

            // if this is a label, add the textblock attribute
            if (themeFont is ThemeLabel)
            {
                // LINQ to XML writes the boolean as "true", which GetFontStyle reads back with
                // XmlConvert to decide whether to build a TextBlock style.
                element.Add(new XAttribute(GENERATE_TEXT_BLOCK_ATTRIBUTE, true));

                // make sure values are only added if not default
                ThemeLabel label = (ThemeLabel)themeFont;
                // NaN marks an unset size. Opacity 1, Cursor "Arrow" and TextTrimming "None" are
                // likewise treated as defaults and left out, so only non-default values become
                // setters.
                if (!double.IsNaN(label.Width))
                    element.Add(new XAttribute("Width", label.Width));

                if (!double.IsNaN(label.Height))
                    element.Add(new XAttribute("Height", label.Height));

                if (!string.IsNullOrWhiteSpace(label.Visibility))
                    element.Add(new XAttribute("Visibility", label.Visibility));

                if (label.Opacity != 1)
                    element.Add(new XAttribute("Opacity", label.Opacity));

                if (!string.IsNullOrWhiteSpace(label.Cursor) && label.Cursor != "Arrow")
                    element.Add(new XAttribute("Cursor", label.Cursor));

                if (!string.IsNullOrWhiteSpace(label.Foreground))
                    element.Add(new XAttribute("Foreground", label.Foreground));

                if (!double.IsNaN(label.LineHeight))
                    element.Add(new XAttribute("LineHeight", label.LineHeight));

                if (!string.IsNullOrWhiteSpace(label.Text))
                    element.Add(new XAttribute("Text", label.Text));

                // Emits an attribute named Underlined; since it is not a known font attribute, it
                // later becomes a literal setter with that property name.
                if (label.Underlined)
                    element.Add(new XAttribute("Underlined", "Underline"));

                if (!string.IsNullOrWhiteSpace(label.TextWrapping))
                    element.Add(new XAttribute("TextWrapping", label.TextWrapping));

                if (!string.IsNullOrWhiteSpace(label.TextAlignment))
                    element.Add(new XAttribute("TextAlignment", label.TextAlignment));

                if (!string.IsNullOrWhiteSpace(label.TextTrimming) && label.TextTrimming != "None")
                    element.Add(new XAttribute("TextTrimming", label.TextTrimming));

                if (!string.IsNullOrWhiteSpace(label.VerticalAlignment))
                    element.Add(new XAttribute("VerticalAlignment", label.VerticalAlignment));
                
                if (!string.IsNullOrWhiteSpace(label.HorizontalAlignment))
                    element.Add(new XAttribute("HorizontalAlignment", label.HorizontalAlignment));
            }

            return element;
        }

        // RP-26820
        static void MergeElementsAttributesAttributes(XElement first, XElement second)
        {
            // Copies each attribute of the second element onto the first, overwriting the value of
            // a same-named attribute and adding the rest.
            foreach (var a in second.Attributes())
            {
                var firstAttribute = first.Attributes(a.Name).FirstOrDefault();
                if (firstAttribute != null)
                    firstAttribute.SetValue(a.Value);
                else
                    first.Add(a);
            }
        }

        /// <summary>
        /// Builds a definition Brush element keyed Category.Control.Property. Here a non-blank
        /// Gradient takes precedence over Color as the Value.
        /// </summary>
        static XElement GetElementForThemeBrush(ThemeBrush themeBrush)
        {
            string brushKey = string.Format("{0}.{1}.{2}", themeBrush.Category, themeBrush.Control, themeBrush.Property);

            string brushValue = string.IsNullOrWhiteSpace(themeBrush.Gradient) ? themeBrush.Color : themeBrush.Gradient;

            return new XElement(RootNamespace + "Brush",
                new XAttribute(KEY_ATTRIBUTE, brushKey),
                new XAttribute(VALUE_ATTRIBUTE, brushValue),
                null);
        }

        /// <summary>
        /// Given a font element, it will generate all of the known resources that we currently support (like FontStyle)
        /// </summary>
        /// <param name="fontElement"></param>
        /// <returns></returns>
        static XElement[] GenerateFontElements(XElement fontElement)
        {
            // For each known font attribute, creates a sys primitive keyed with the font key, a
            // dot and the attribute name. For example, Key "Header" with FontSize="14" gives a
            // sys:Double keyed "Header.FontSize" containing 14. A font element without a plain Key
            // yields an empty array.
            List<XElement> foundFontResources = new List<XElement>();
            XAttribute key = fontElement.Attribute(KEY_ATTRIBUTE);
            if (key == null)
                return new XElement[0];

            foreach (XAttribute attribute in fontElement.Attributes())
            {
                // skip the key attribute
                if (attribute == key)
                    continue;

                // we need to look to see if this a resource this knows about
                if (!KnownBaseFontAttributesTypes.ContainsKey(attribute.Name.LocalName))
                    continue;

                // yep, the token here is what we expect it to be (e.g. FontFamily, FontSize, etc). 
                // Now, build the resource key with the outline as a suffix
                string resourceKey = string.Format("{0}.{1}", fontElement.Attribute(KEY_ATTRIBUTE).Value, attribute.Name);

                // now find out the type, since we know it can only be something specific
                string resourceType = KnownBaseFontAttributesTypes[attribute.Name.LocalName];

                // now we can create the resource
                XElement resourceElement = GenerateFontElement(resourceKey, resourceType, attribute);

                if (resourceElement != null)
                    foundFontResources.Add(resourceElement);
            }
            return foundFontResources.ToArray();
        }

        /// <summary>
        /// The type string from KnownBaseFontAttributesTypes names the sys element, so FontSize
        /// becomes sys:Double and the others sys:String.
        /// </summary>
        static XElement GenerateFontElement(string key, string type, XAttribute attribute)
        {
            return new XElement(CoreNamespace + type,
                GetAttributeForKey(key),
                attribute.Value);
        }

        /// <summary>
        /// checks the font element to see if it needs to generate a Style (for textblock to rely on)
        /// This is only done when the font element is a Label
        /// </summary>
        /// <param name="fontElement"></param>
        /// <returns></returns>
        static XElement GetFontStyle(XElement fontElement)
        {
            // Returns a TextBlock Style keyed like the font only when GenerateTextBlock is true.
            // This does not clash with the font's own key, because font elements themselves are
            // never written to the dictionary.
            XAttribute key = fontElement.Attribute(KEY_ATTRIBUTE);
            if (key == null)
                return null;

            // if the font element doesn't have the generate style attribute, 
            // then skip this whole part
            bool generateTextBlock = fontElement.Attribute(GENERATE_TEXT_BLOCK_ATTRIBUTE) != null ?
                XmlConvert.ToBoolean(fontElement.Attribute(GENERATE_TEXT_BLOCK_ATTRIBUTE).Value) :
                false;

            if (!generateTextBlock)
                return null;

            return new XElement(RootNamespace + "Style",
                GetAttributeForKey(key.Value),
                new XAttribute("TargetType", "TextBlock"),
                GenerateSettersForElement(fontElement, key));
        }

        /// <summary>
        /// Known font attributes become setters that point through StaticResource at the primitive
        /// GenerateFontElements created, for example Value "{StaticResource Header.FontSize}".
        /// Other attributes, apart from Key and GenerateTextBlock, become setters with their
        /// literal value. The primitives are written before the shapes list, so these references
        /// resolve.
        /// </summary>
        static IEnumerable<XElement> GenerateSettersForElement(XElement element, XAttribute keyAttribute)
        {
            foreach (XAttribute attribute in element.Attributes())
            {
                // check and see if this is a known base type
                if (KnownBaseFontAttributesTypes.ContainsKey(attribute.Name.LocalName))
                {
                    yield return new XElement(RootNamespace + "Setter",
                        new XAttribute("Property", attribute.Name.LocalName),
                        new XAttribute(VALUE_ATTRIBUTE, string.Format("{{StaticResource {0}.{1}}}", keyAttribute.Value, attribute.Name.LocalName)));
                    continue;
                }

                else if (attribute.Name.LocalName != KEY_ATTRIBUTE && attribute.Name.LocalName != GENERATE_TEXT_BLOCK_ATTRIBUTE)
                {
                    yield return new XElement(RootNamespace + "Setter",
                        new XAttribute("Property", attribute.Name.LocalName),
                        new XAttribute(VALUE_ATTRIBUTE, attribute.Value));
                }
            }
        }

        /// <summary>
        /// Uses the same GetValueOrDefault and ToString formatting as GetThemeTimestamp, so a
        /// client can compare the two strings.
        /// </summary>
        static XElement GenerateThemeTimestamp(DateTime? timestamp)
        {
            return new XElement(CoreNamespace + "String",
                GetAttributeForKey("Timestamp"),
                timestamp.GetValueOrDefault().ToString());
        }
        #endregion
    }
}
