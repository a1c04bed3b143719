/*
 * Carries one set of text formatting values (font family, size, bold, italic, underline, colour
 * and alignment) between the rich text box's dependency properties, CSS-like "name:value;..."
 * style strings and XML or HTML element trees. Each value is nullable, and null means "not set" or
 * "not determinable". The static FillFrom overloads read formatting in: the tree overloads gather
 * style declarations by walking from an element up through its parents, and all the string and
 * tree paths end in the dictionary overload that maps names to properties. ToString writes the
 * values back out as a style string. The Fill methods push the values onto a selection, inline
 * element or block.
 */
namespace NorbeTix.UI.Controls.RichText.Internal
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Media;
    using System.Xml.Linq;

    using NorbeTix.UI.Utilities;
    using C1.Silverlight.RichTextBox.Documents;

    internal sealed class RichTextAttributes
    {
        public string FontFamily { get; set; }
        public double? FontSize { get; set; }
        public bool? IsBold { get; set; }
        public bool? IsItalic { get; set; }
        public bool? IsUnderline { get; set; }
        public string Color { get; set; }
        public string TextAlignment { get; set; }

        internal RichTextAttributes()
        {
        }

        /// <summary>
        /// Returns a new instance on each access, so callers may modify the result. Every value is
        /// null except alignment, which is "left".
        /// </summary>
        internal static RichTextAttributes Default
        {
            get 
            {
                return new RichTextAttributes()
                    {
                        FontFamily = null,
                        FontSize = null,
                        Color = null,
                        IsBold = null,
                        IsItalic = null,
                        IsUnderline = null,
                        TextAlignment = "left"
                    };
            }
        }

        internal static RichTextAttributes FillFrom(TextSelection selection)
        {
            return FillFrom(prop => { return selection.GetPropertyValue(prop); });
        }

        internal static RichTextAttributes FillFrom(TextElement element)
        {
            return FillFrom(prop => { return element.GetValue(prop); });
        }

        /// <summary>
        /// Shared reader for selections and elements. Each property is fetched through the getter,
        /// and DependencyProperty.UnsetValue or a value of an unexpected type becomes null rather
        /// than throwing.
        /// </summary>
        private static RichTextAttributes FillFrom(System.Func<DependencyProperty, object> getter)
        {
            RichTextAttributes attr = new RichTextAttributes();

            var font = getter(Inline.FontFamilyProperty);

            if (font == DependencyProperty.UnsetValue || !(font is System.Windows.Media.FontFamily))
                attr.FontFamily = null;
            else attr.FontFamily = ((System.Windows.Media.FontFamily)font).Source;

            var size = getter(Inline.FontSizeProperty);

            if (size == DependencyProperty.UnsetValue || !(size is double))
                attr.FontSize = null;
            else attr.FontSize = (double)size;

            // Only an exact Bold weight gives true. Any other weight, such as SemiBold, gives
            // false rather than null.
            var bold = getter(Inline.FontWeightProperty);

            if (bold == DependencyProperty.UnsetValue || !(bold is System.Windows.FontWeight) )
                attr.IsBold = null;
            else attr.IsBold = ((System.Windows.FontWeight)bold) == FontWeights.Bold;

            var italic = getter(Inline.FontStyleProperty);

            if (italic == DependencyProperty.UnsetValue || !(italic is System.Windows.FontStyle))
                attr.IsItalic = null;
            else attr.IsItalic = ((System.Windows.FontStyle)italic) == FontStyles.Italic;

            // The collection is compared with == against TextDecorations.Underline, and any other
            // result gives false.
            var underline = getter(Inline.TextDecorationsProperty);

            if (underline == DependencyProperty.UnsetValue || !(underline is System.Windows.TextDecorationCollection))
                attr.IsUnderline = null;
            else attr.IsUnderline = (((System.Windows.TextDecorationCollection)underline) == System.Windows.TextDecorations.Underline);

            var color = getter(Inline.ForegroundProperty);

            // The brush is converted through DesignerColorUtilities, and only its ColorName is
            // kept.
            if (color == DependencyProperty.UnsetValue || !(color is System.Windows.Media.Brush ))
                attr.Color = null;
            else attr.Color = DesignerColorUtilities.ConvertToDesignerColor((Brush)color).ColorName;

            var alignment = getter(Block.TextAlignmentProperty);

            if (alignment == DependencyProperty.UnsetValue || !(alignment is System.Windows.TextAlignment))
            {
                attr.TextAlignment = null;
            }
            else
            {
                // Stores the enum name, for example "Center". FillBlockElementProperties parses
                // this name back case-insensitively.
                attr.TextAlignment = alignment.ToString();
            }

            return attr;
        }

        internal static RichTextAttributes FillFrom(XElement element)
        {
            return FillFrom(element, "style");
        }

        /// <summary>
        /// A null element yields Default. Otherwise the walk ends at the root, after which the
        /// declarations collected so far are rebuilt into one style string and parsed by
        /// FillFrom(string).
        /// </summary>
        internal static RichTextAttributes FillFrom(XElement element, string styleAttributeName)
        {
            if (element == null)
                return RichTextAttributes.Default;

            Dictionary<string, string> style = new Dictionary<string, string>();

            while (element != null)
            {
                var attr = element.Attribute(styleAttributeName);
                if (attr != null)
                {
                    foreach (var part in attr.Value.Split(';'))
                    {
                        if (string.IsNullOrWhiteSpace(part))
                            continue;

                        // Only the text between the first and second colon is used as the value,
                        // so "a:b:c" gives the value "b".
                        var tokens = part.Split(':');

                        var name = tokens[0].Trim();
                        var value = tokens.Length > 1 ? tokens[1].Trim() : string.Empty;

                        // The element is visited before its ancestors, so the nearest declaration
                        // wins. For example, a child with "color:red" under a parent with
                        // "color:blue;font-size:12" yields color red and font-size 12.
                        if (!style.ContainsKey(name))
                            style.Add(name, value);
                    }
                }
                element = element.Parent;
            }

            if (style.Count == 0)
                return RichTextAttributes.Default;

            var parts = new List<string>();

            foreach (var pair in style)
            {
                parts.Add(string.Format("{0}:{1}", pair.Key, pair.Value));
            }

            var content = string.Join(";", parts);

            return RichTextAttributes.FillFrom(content);
        }

        /// <summary>
        /// Does the same ancestor walk for C1 HTML elements. It also treats a "b" element as
        /// font-weight bold unless a nearer element already set a weight. An element with a style
        /// attribute has its class ignored. An element with only a class looks that class name up
        /// among the document root's attributes, merges what it finds and then stops the walk, so
        /// ancestors above a classed element are never read.
        /// </summary>
        internal static RichTextAttributes FillFrom(C1.Silverlight.RichTextBox.Documents.C1HtmlElement element, string styleAttributeName)
        {
            if (element == null)
                return RichTextAttributes.Default;

            Dictionary<string, string> style = new Dictionary<string, string>();

            while (element != null)
            {
                if (element.Name == "b" && !style.ContainsKey("font-weight"))
                {
                    style.Add("font-weight","bold");
                }
                if (element.Attributes.ContainsKey(styleAttributeName))
                {
                    var attr = element.Attributes[styleAttributeName];
                    if (attr != null)
                    {
                        foreach (var part in attr.Split(';'))
                        {
                            if (!string.IsNullOrWhiteSpace(part))
                            {
                                var tokens = part.Split(':');

                                var name = tokens[0].Trim();
                                var value = tokens.Length > 1 ? tokens[1].Trim() : string.Empty;

                                if (!style.ContainsKey(name))
                                    style.Add(name, value);
                            }
                        }
                    }
                }
                else if(element.Attributes.ContainsKey("class"))
                {
                    var classType = element.Attributes["class"];
                    if(element.Document.Root.Attributes.ContainsKey(classType))
                    {
                        var attr = element.Document.Root.Attributes[classType];
                        if (attr != null)
                        {
                            foreach (var part in attr.Split(';'))
                            {
                                if (string.IsNullOrWhiteSpace(part))
                                    continue;

                                var tokens = part.Split(':');

                                var name = tokens[0].Trim();
                                var value = tokens.Length > 1 ? tokens[1].Trim() : string.Empty;

                                if (!style.ContainsKey(name))
                                    style.Add(name, value);
                            }
                        } 
                    }
                    break; 
                }
                element = element.Parent;
            }

            if (style.Count == 0)
                return RichTextAttributes.Default;

            // This dictionary uses the default case-sensitive comparer, so here "Color" would not
            // match "color", unlike in the string path.
            return RichTextAttributes.FillFrom(style);
        }


        /// <summary>
        /// A null or blank string yields Default. Segments without a colon become a name with an
        /// empty value. Names must be unique ignoring case, because ToDictionary throws on
        /// duplicate keys.
        /// </summary>
        internal static RichTextAttributes FillFrom(string styleString)
        {
            if (string.IsNullOrWhiteSpace(styleString))
                return RichTextAttributes.Default;

            var dict = styleString.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries)
                                  .ToDictionary(s =>
                                  {
                                      var pos = s.IndexOf(':');
                                      return (pos == -1) ? s : s.Substring(0, pos).Trim();
                                  },
                                  s =>
                                  {
                                      var pos = s.IndexOf(':');
                                      // Unlike the tree walkers, everything after the first colon
                                      // is kept, so "font-family:a:b" gives "a:b".
                                      return (pos == -1) ? string.Empty : s.Substring(pos + 1).Trim();
                                  }, System.StringComparer.OrdinalIgnoreCase);

            return RichTextAttributes.FillFrom(dict);
        }

        /// <summary>
        /// Every property is assigned, and any name that is absent yields null. Only the seven
        /// names checked below are recognised, and any others are ignored.
        /// </summary>
        internal static RichTextAttributes FillFrom(IDictionary<string, string> style)
        {
            RichTextAttributes attr = new RichTextAttributes();

            if (style.ContainsKey("font-family"))
                attr.FontFamily = RichTextAttributes.RemoveQuotes(style["font-family"]);
            else attr.FontFamily = null;

            double dsize;
            // The "px" text is removed before parsing, so "14px" gives 14. A value such as "12pt"
            // or "large" fails to parse and leaves the size null.
            if (!style.ContainsKey("font-size") || !double.TryParse(style["font-size"].Replace("px", ""),out dsize) )
                attr.FontSize = null;
            else attr.FontSize = dsize;

            if (style.ContainsKey("color"))
                attr.Color = RichTextAttributes.RemoveQuotes(style["color"]);
            else attr.Color = null;

            // Only the word "bold" in any case gives true, so a numeric weight such as "700" gives
            // false.
            if (style.ContainsKey("font-weight"))
                attr.IsBold = string.Compare(style["font-weight"], "bold", System.StringComparison.OrdinalIgnoreCase) == 0;
            else attr.IsBold = null;

            if (style.ContainsKey("font-style"))
                attr.IsItalic = string.Compare(style["font-style"], "italic", System.StringComparison.OrdinalIgnoreCase) == 0;
            else attr.IsItalic = null;

            if (style.ContainsKey("text-decoration"))
                attr.IsUnderline = string.Compare(style["text-decoration"], "underline", System.StringComparison.OrdinalIgnoreCase) == 0;
            else attr.IsUnderline = null;

            // The text is stored as given, and it is parsed only later in
            // FillBlockElementProperties.
            if (style.ContainsKey("text-align"))
                attr.TextAlignment = style["text-align"];
            else attr.TextAlignment = null;

            return attr;
        }

        /// <summary>
        /// Writes only the values that are set and returns an empty string when none are. False
        /// flags are written as "normal" or "none", which FillFrom(IDictionary) maps back to false
        /// rather than null.
        /// </summary>
        public override string ToString()
        {
            var items = new Dictionary<string, string>();

            if (FontFamily != null)
                items["font-family"] = FontFamily;

            if (FontSize.HasValue)
                items["font-size"] = FontSize.Value.ToString();

            if (IsBold.HasValue)
                items["font-weight"] = IsBold.Value ? "bold" : "normal";

            if (IsItalic.HasValue)
                items["font-style"] = IsItalic.Value ? "italic" : "normal";

            if (IsUnderline.HasValue)
                items["text-decoration"] = IsUnderline.Value ? "underline" : "none";

            if (Color != null)
                items["color"] = Color;

            if (TextAlignment != null)
                items["text-align"] = TextAlignment;

            return (items.Count == 0) 
                    ? string.Empty 
                    : string.Join(";", items.Select(pair => string.Format("{0}:{1}", pair.Key, pair.Value)).ToArray());
        }

        /// <summary>
        /// Applies every inline property to the selection. A null value is applied as UnsetValue
        /// instead of being skipped.
        /// </summary>
        internal void Fill(TextSelection selection)
        {
            FillTextElementProperties((prop, value) => { selection.ApplyPropertyValue(prop, value); });
        }

        internal void Fill(TextElement element)
        {
            FillTextElementProperties((prop, value) => { element.SetValue(prop, value); });
        }

        /// <summary>
        /// Sets only the text alignment on a block. The inline properties are applied through the
        /// other Fill overloads.
        /// </summary>
        internal void Fill(Block element)
        {
            FillBlockElementProperties((prop, value) => { element.SetValue(prop, value); });
        }

        /// <summary>
        /// The setter is called exactly six times, and alignment is excluded. A null value passes
        /// UnsetValue, so it clears the property instead of keeping the old value.
        /// </summary>
        private void FillTextElementProperties(System.Action<DependencyProperty, object> setter)
        {
            setter(
                Inline.FontFamilyProperty,
                (FontFamily == null)
                    ? DependencyProperty.UnsetValue
                    : (object)new FontFamily(FontFamily));

            setter(
                Inline.FontSizeProperty,
                (!FontSize.HasValue)
                    ? DependencyProperty.UnsetValue
                    : (object)FontSize.Value);


            setter(
                Inline.FontWeightProperty, 
                (IsBold.HasValue)
                    ? (object)(IsBold.GetValueOrDefault() && IsBold.HasValue ? FontWeights.Bold : FontWeights.Normal)
                    : DependencyProperty.UnsetValue);

            setter(
                Inline.FontStyleProperty,
                (IsItalic.HasValue)
                    ? (object)(IsItalic.GetValueOrDefault() && IsItalic.HasValue ? FontStyles.Italic : FontStyles.Normal)
                    : DependencyProperty.UnsetValue);

            // False underline writes a null collection, which removes decorations rather than
            // unsetting the property.
            setter(
                Inline.TextDecorationsProperty,
                (IsUnderline.HasValue)
                    ? (object)(IsUnderline.GetValueOrDefault() && IsUnderline.HasValue ? TextDecorations.Underline : null)
                    : DependencyProperty.UnsetValue);

            if (Color == null)
            {
                setter(Inline.ForegroundProperty, DependencyProperty.UnsetValue);
            }
            else
            {
                // The stored colour name is wrapped as an opaque solid DesignerColor so that
                // DesignerColorUtilities can turn it back into a brush.
                var colorObject = new DesignerColor()
                {
                    Type = TorveNor.ServiceLayer.Services.Theme.ThemeGradientType.SolidColor,
                    Opacity = 1,
                    ColorName = Color
                };
                var brush = DesignerColorUtilities.ConvertToBrush(colorObject);
                setter(Inline.ForegroundProperty, brush);
            }
        }

        private void FillBlockElementProperties(System.Action<DependencyProperty, object> setter)
        {
            if (TextAlignment == null)
            {
                setter(Block.TextAlignmentProperty, DependencyProperty.UnsetValue);
            }
            else
            {
                // The parse ignores case, so "left" becomes TextAlignment.Left. A name that is not
                // a TextAlignment member makes Enum.Parse throw ArgumentException.
                var align = (System.Windows.TextAlignment)System.Enum.Parse(typeof(System.Windows.TextAlignment), TextAlignment, true);

                setter(Block.TextAlignmentProperty, align);
            }
        }

        /// <summary>
        /// Unlike the public Fill methods, this skips null values and leaves those properties
        /// unchanged. It also covers inline properties and block alignment in one pass.
        /// </summary>
        private void Fill(System.Action<DependencyProperty, object> setter)
        {
            if (FontFamily != null)
                setter(Inline.FontFamilyProperty, new FontFamily(FontFamily));

            if (FontSize.HasValue)
                setter(Inline.FontSizeProperty, FontSize.Value);

            if (IsBold.HasValue)
                setter(Inline.FontWeightProperty, (IsBold.GetValueOrDefault() && IsBold.HasValue ? FontWeights.Bold : FontWeights.Normal));

            if (IsItalic.HasValue)
                setter(Inline.FontStyleProperty, (IsItalic.GetValueOrDefault() && IsItalic.HasValue ? FontStyles.Italic : FontStyles.Normal));

            if (IsUnderline.HasValue)
                setter(Inline.TextDecorationsProperty, (IsUnderline.GetValueOrDefault() && IsUnderline.HasValue ? TextDecorations.Underline : null));

            if (Color != null)
            {
                var colorObject = new DesignerColor()
                {
                    Type = TorveNor.ServiceLayer.Services.Theme.ThemeGradientType.SolidColor,
                    Opacity = 1,
                    ColorName = Color
                };

                var brush = DesignerColorUtilities.ConvertToBrush(colorObject);

                setter(Inline.ForegroundProperty, brush);
            }

            if (TextAlignment != null)
            {
                var align = (System.Windows.TextAlignment)System.Enum.Parse(typeof(System.Windows.TextAlignment), TextAlignment, true);

                setter(Block.TextAlignmentProperty, align);
            }
        }

        /// <summary>
        /// Blank input gives an empty string. Otherwise the token is trimmed and one pair of
        /// matching outer quotes is removed, so "'Arial'" gives Arial. Mismatched quotes such as
        /// 'Arial" are left as they are.
        /// </summary>
        private static string RemoveQuotes(string token)
        {
            if (string.IsNullOrWhiteSpace(token))
                return string.Empty;

            token = token.Trim();

            if (token.Length < 2)
                return token;

            if ((token.StartsWith("\"") || token.StartsWith("'")) && token[0] == token[token.Length - 1])
                token = token.Substring(1, token.Length - 2);

            return token;
        }
    }
}
