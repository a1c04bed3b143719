/*
 * Builds theme stylesheets by filling an NVelocity context and rendering an embedded template, and
 * returns the CSS with a background start color and stop color. GetCss loads the named theme and
 * stores its images in the per-thread themeImages field. It then reads colors from those images by
 * name through GetThemeImageId, falling back to fixed hex defaults. GetMobileCss instead turns
 * theme brushes into rgba values or gradient declarations through the brush helpers, which resolve
 * named colors, static resource references and gradients. GetThemeImageId sees only what the
 * current thread last stored in themeImages, so each lookup must follow that assignment within the
 * same call.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using TorveNor.ServiceLayer.Services.Theme;
using TorveNor.ServiceLayer.Utilities;
using NVelocity;

namespace TorveNor.Utilities
{
    /// <summary>
    /// Every member is static, so the class is used without creating an instance, and its only
    /// state is the thread-static image array.
    /// </summary>
    class CssGenerator
    {
        /// <summary>
        /// Per-thread state set by GetCss and GetMobileCss and read by GetThemeImageId, so
        /// concurrent calls on different threads do not read each other's images.
        /// </summary>
        [ThreadStatic]
        private static ThemeImage[] themeImages;

        public static ThemeCss GetCss(string themeName)
        {
            // A null result, or a theme without images, leaves every color below at its default.
            ThemeData themeData = ThemeService.Instance.GetThemeDataByName(new SystemUserContext(), themeName);
            // Clears images left on this thread by an earlier call, so a theme without images
            // cannot pick up another theme's colors.
            themeImages = null;

            // Default gradient ends in #AARRGGBB form; they are returned as StartColor and
            // StopColor whenever the theme supplies no usable value.
            string startCol = "#FF2B3743";
            string stopCol = "#FF95A0AD";

            string StartColor = startCol;
            string StopColor = stopCol;

            if (themeData != null && themeData.Images != null)
            {
                themeImages = themeData.Images;

                string StartColorTemp = GetThemeImageId("Background Start Color");
                string StopColorTemp = GetThemeImageId("Background Stop Color");

                // Inside this block images are loaded, so a missing entry comes back as null;
                // IsNullOrEmpty also rejects an entry whose Id is empty.
                StartColor = !string.IsNullOrEmpty(StartColorTemp) ? StartColorTemp : startCol;
                StopColor = !string.IsNullOrEmpty(StopColorTemp) ? StopColorTemp : stopCol;
            }

            // Relative path pattern for the fixed image files; string.Format puts the file name
            // into {0}, so "bg.gif" becomes "css/images/bg.gif".
            string imageTemplate = "css/images/{0}";

            VelocityContext context = new VelocityContext();
            context.Put("backgroundimage", string.Format(imageTemplate, "bg.gif"));
            // The color is looked up twice and used only if it is neither null (no matching entry)
            // nor empty (no images loaded); otherwise "#667380" applies.
            context.Put("backgroundcolor", !string.IsNullOrEmpty(GetThemeImageId("Background Color")) ? GetThemeImageId("Background Color") : "#667380");

            context.Put("loginboximage", string.Format(imageTemplate, "box_189.png"));
            context.Put("textboximage", string.Format(imageTemplate, "input.png"));
            context.Put("loginbuttonimage", string.Format(imageTemplate, "button.png"));
            context.Put("topleftboximage", string.Format(imageTemplate, "box-tlc.png"));
            context.Put("toprightboximage", string.Format(imageTemplate, "box-trc.png"));
            context.Put("middleleftboximage", string.Format(imageTemplate, "box-lb.png"));
            context.Put("middleboximage", string.Format(imageTemplate, "box-bg.gif"));
            context.Put("middlerightboximage", string.Format(imageTemplate, "box-rb.png"));
            context.Put("bottomleftboximage", string.Format(imageTemplate, "box-blc.png"));
            context.Put("bottomrightboximage", string.Format(imageTemplate, "box-brc.png"));

            context.Put("textboxleftimage", string.Format(imageTemplate, "field-left.png"));
            context.Put("textboxrightimage", string.Format(imageTemplate, "field-right.png"));

            context.Put("submitbuttonimage", string.Format(imageTemplate, "button-submit.gif"));

            context.Put("topleftinsideboximage", string.Format(imageTemplate, "box2-tlc.png"));
            context.Put("topmiddleinsideboximage", string.Format(imageTemplate, "box2-tb.png"));
            context.Put("toprightinsideboximage", string.Format(imageTemplate, "box2-trc.png"));
            context.Put("middleleftinsideboximage", string.Format(imageTemplate, "box2-lb.png"));
            // When the theme has images but no "Middle Inside Box Color" entry, the default is
            // used as well.
            context.Put("middleinsideboxcolor", (themeData != null && themeData.Images != null) ? (GetThemeImageId("Middle Inside Box Color") ?? "#C9CDD1") : "#C9CDD1");
            context.Put("middlerightinsideboximage", string.Format(imageTemplate, "box2-rb.png"));
            context.Put("bottomleftinsideboximage", string.Format(imageTemplate, "box2-blc.png"));
            context.Put("bottommiddleinsideboximage", string.Format(imageTemplate, "box2-bb.png"));
            context.Put("bottomrightinsideboximage", string.Format(imageTemplate, "box2-brc.png"));

            context.Put("registerbuttonimage", string.Format(imageTemplate, "button-register.gif"));

            context.Put("collapsedimage", string.Format(imageTemplate, "plus-sign.gif"));
            context.Put("expandedimage", string.Format(imageTemplate, "minus-sign.gif"));

            // The ternary is needed because GetThemeImageId returns an empty string, not null,
            // when no images are loaded, and ?? alone would then pass that empty string to the
            // template.
            context.Put("middleboxcolor", (themeData != null && themeData.Images != null) ? (GetThemeImageId("Middle Box Color") ?? "#535D66") : "#535D66");

            // Css is the rendered embedded css.vm template; the two colors are returned beside it
            // rather than being placed in the context.
            return new ThemeCss()
                   {
                       Css = TemplateGenerator.GetCodeFromTemplate(context, "TorveNor.Utilities.CodeGeneration.Templates.css.vm"),
                       StartColor = StartColor,
                       StopColor = StopColor
                   };
        }

        /// <summary>
        /// Unlike GetCss, this reads brushes from themeData directly; a theme name that resolves
        /// to null gets the brush helpers' default values.
        /// </summary>
        public static ThemeCss GetMobileCss(string themeName)
        {
            ThemeData themeData = ThemeService.Instance.GetThemeDataByName(new SystemUserContext(), themeName);
            VelocityContext context = new VelocityContext();
            // Each of these four lookups returns a complete CSS fragment. A plain color gives
            // "Background:rgba(...)", a gradient gives a block of vendor-prefixed background-image
            // declarations, and no match gives "#FF000000".
            context.Put("pagecontentBackground", GetBackGroundColorFromTheme("Common", "Page", "BackTop", themeData));
            context.Put("topBarBackground", GetBackGroundColorFromTheme("Designer.Silverpart", "Normal", "TitlebarBack", themeData));
            context.Put("sliderSecond", GetBackGroundColorFromTheme("Common", "Actions", "SecondBack", themeData));
            context.Put("sliderFirst", GetBackGroundColorFromTheme("Common", "Actions", "FirstBack", themeData));
            // These two need a single rgba value only, taking a gradient's first stop, and give
            // "rgba(0, 0, 0, 1)" when the brush is missing.
            context.Put("linkButtonColor", GetColorOrFirstGradient("Common", "Link", "OnDefaultText",themeData));
            context.Put("linkBorderColor", GetColorOrFirstGradient("Common", "LabelsTitles", "OnDefaultText", themeData));

            string startCol = "#FF2B3743";
            string stopCol = "#FF95A0AD";
            string StartColor = startCol;
            string StopColor = stopCol;

            // GetThemeImageId reads this theme's images; when there are none the lookups return
            // empty and the defaults apply.
            if (themeData != null)
            {
                // Replaces whatever images this thread held, with null when the theme has none.
                themeImages = themeData.Images;
                StartColor = GetThemeImageId("Background Start Color");
                StopColor = GetThemeImageId("Background Stop Color");

                StartColor = !string.IsNullOrEmpty(StartColor) ? StartColor : startCol;
                StopColor = !string.IsNullOrEmpty(StopColor) ? StopColor : stopCol;
            }
            return new ThemeCss()
            {
                Css = TemplateGenerator.GetCodeFromTemplate(context, "TorveNor.Utilities.CodeGeneration.Templates.MobilCss.vm"),
                StartColor = StartColor,
                StopColor = StopColor
            };
           
        }

        /// <summary>
        /// Returns the Id of the first image whose Name equals key exactly (ordinal,
        /// case-sensitive). It returns null when images are loaded but none match, and an empty
        /// string when no images are loaded. Callers rely on this difference when choosing between
        /// IsNullOrEmpty and ??.
        /// </summary>
        private static string GetThemeImageId(string key)
        {
            if (themeImages != null)
            {
                // The image Id itself is the color value handed back to callers.
                return themeImages.Where(s => s.Name == key).Select(s => s.Id).FirstOrDefault();
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns a single color for the brush matched by category, control and property: the
        /// named color, or the first stop of a gradient, as rgba.
        /// </summary>
        private static string GetColorOrFirstGradient(string category, string control, string property, ThemeData themedata)
        {
            //try finding a color or gradient with our preffers property and back ground
            ThemeBrush brush = themedata == null ? null : themedata.Brushes.FirstOrDefault((ThemeBrush x) => x.Category == category && x.Property == property && x.Control == control);

            // Brushes are matched on category, control and property together; the first match
            // wins, and a null theme goes straight to the black default.
            if (brush != null)
            {
                // A non-blank Color names an entry in themedata.Colors; First throws if no entry
                // has that name, so the name must exist.
                if (!string.IsNullOrWhiteSpace(brush.Color))
                {
                    // brush is a color
                    string color = themedata.Colors.First((ThemeColor c) => string.Equals(c.Name, brush.Color)).Color;

                    return HtmlColorToRgba(color);
                }
                else
                {
                    // brush is a gradient
                    ThemeGradient gradient = themedata.Gradients.First((ThemeGradient g) => string.Equals(g.Name, brush.Gradient));
                    if (gradient != null)
                    {
                        // Only the first gradient stop is used. Its Color may be a literal or a
                        // static resource reference, so it goes through GetRgbaFromColor rather
                        // than HtmlColorToRgba.
                        var startCol = gradient.Gradients.FirstOrDefault();
                        if (startCol != null)
                        {
                            return GetRgbaFromColor(startCol.Color, themedata);
                        }
                    }
                }
            }

            // unable to find a backgroup brush, just default to back color
            return "rgba(0, 0, 0, 1)";
        }

        /// <summary>
        /// Produces CSS text for the brush matched by category, control and property, which the
        /// mobile template receives verbatim. A color gives a Background declaration, and a
        /// gradient gives vendor-prefixed background-image declarations. With no theme, brush or
        /// usable stops the result is "#FF000000".
        /// </summary>
        private static string GetBackGroundColorFromTheme(string category, string control, string property, ThemeData themedata)
        {
            ThemeBrush brush = themedata == null ? null : themedata.Brushes.FirstOrDefault((ThemeBrush x) => x.Category == category && x.Property == property && x.Control == control);

            if (brush != null)
            {
                if (!string.IsNullOrWhiteSpace(brush.Color))
                {
                    // brush is a color
                    string color = themedata.Colors.First((ThemeColor c) => string.Equals(c.Name, brush.Color)).Color;
                  
                    // The named color is converted to rgba.
                    return string.Format("Background:{0}", HtmlColorToRgba(color));
                }
                else
                {
                    // brush is a gradient
                    ThemeGradient gradient = themedata.Gradients.First((ThemeGradient g) => string.Equals(g.Name, brush.Gradient));
                    if (gradient != null)
                    {
                        // Only the first and last stops are kept, so intermediate stops are
                        // dropped; a gradient with a single stop uses it for both ends.
                        var startCol = gradient.Gradients.FirstOrDefault();
                        var stopCol = gradient.Gradients.LastOrDefault();

                        if (startCol != null && stopCol != null)
                        {
                            // Standard stop list of "color percent" pairs. {0:0%} multiplies the
                            // offset by 100, so offsets 0 and 1 give "rgba(...) 0%,rgba(...)
                            // 100%". This list uses the current culture, unlike the legacy list
                            // below.
                            string ie10_plus_gradient = string.Format("{0},{1}",
                                string.Format("{0} {1}", GetRgbaFromColor(startCol.Color, themedata), string.Format("{0:0%}", startCol.Offset)),
                                string.Format("{0} {1}", GetRgbaFromColor(stopCol.Color, themedata), string.Format("{0:0%}", stopCol.Offset)));

                            // Old WebKit syntax takes raw fractional offsets, for example
                            // "color-stop(0.5, rgba(...))"; InvariantCulture keeps the decimal
                            // separator a dot regardless of server culture.
                            string legacy_gradient = string.Format("{0},{1}",
                                string.Format(CultureInfo.InvariantCulture, "color-stop({0}, {1})", startCol.Offset, GetRgbaFromColor(startCol.Color, themedata)),
                                string.Format(CultureInfo.InvariantCulture, "color-stop({0}, {1})", stopCol.Offset, GetRgbaFromColor(stopCol.Color, themedata)));

                            // The legacy WebKit form is emitted first and the unprefixed form
                            // last, so a browser that understands several of them keeps the last
                            // valid declaration.
                            StringBuilder backgroundBuilder = new StringBuilder();
                            backgroundBuilder.AppendFormat(" background-image: -webkit-gradient(linear, left top, left bottom, {0});", legacy_gradient);
                            backgroundBuilder.AppendFormat("background-image: -webkit-linear-gradient(top, {0});", ie10_plus_gradient);
                            backgroundBuilder.AppendFormat("background-image: -moz-linear-gradient(top, {0});", ie10_plus_gradient);
                            backgroundBuilder.AppendFormat("background-image: -ms-linear-gradient(top, {0});", ie10_plus_gradient);
                            backgroundBuilder.AppendFormat("background-image: -o-linear-gradient(top, {0});", ie10_plus_gradient);
                            backgroundBuilder.AppendFormat("background-image: linear-gradient(top, {0});", ie10_plus_gradient);

                            return backgroundBuilder.ToString();
                        }
                    }

                }
            }

            // unable to find a backgroup brush, just default to back color
            return "#FF000000";
        }

        public static string GetRgbaFromColor(string color, ThemeData themeData)
        {
            if (color.StartsWith("{StaticResource "))
            {
			    // Skips the 16-character "{StaticResource " prefix and drops the final character,
			    // expected to be "}", so "{StaticResource Accent}" gives "Accent".
			    string colorName = color.Substring(16, (color.Length-1) - 16);
                ThemeColor resColor = themeData.Colors.FirstOrDefault((ThemeColor c)=> string.Equals(c.Name, colorName));
                if (resColor != null)
                {
                    return HtmlColorToRgba(resColor.Color);
                }
            }
            else
            {
                return HtmlColorToRgba(color);
            }
            
            return "rgba(0, 0, 0, 1) /*fallback color because color is "+color+" */";
        }

        /// <summary>
        /// Parses HTML notation with System.Drawing.ColorTranslator, which accepts forms such as
        /// "#RRGGBB", "#AARRGGBB" and known color names. It writes CSS rgba with alpha scaled from
        /// 0-255 to 0-1, so "#FF2B3743" gives "rgba(43, 55, 67, 1)".
        /// </summary>
        private static string HtmlColorToRgba(string color)
        {
            System.Drawing.Color cginaColor = System.Drawing.ColorTranslator.FromHtml(color);
            // Decimal division gives exact alpha values for 255 (1) and 0 (0); InvariantCulture
            // writes a dot as the decimal separator.
            return string.Format(CultureInfo.InvariantCulture, "rgba({0}, {1}, {2}, {3})", new object[]
			{
				cginaColor.R,
				cginaColor.G,
				cginaColor.B,
				(decimal)cginaColor.A / 255m
			});
        }
    }
}
