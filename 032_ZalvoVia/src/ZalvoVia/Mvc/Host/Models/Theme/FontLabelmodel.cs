/*
 * Builds a font model for a theme font and, when the font is a ThemeLabel, adds text settings and
 * a foreground value. The Foreground resource reference is stripped to a dotted path. That path is
 * then walked through the parent ThemeViewModel's dynamic members, starting at ColorOrGardient,
 * then a category, then a brush and finally a property. So ForeGroundColor holds whatever object
 * the last lookup returns. Fonts that are not labels keep only what the base class sets, and every
 * property declared here stays null for them.
 */
using TorveNor.ServiceLayer.Services.Theme;
using System;

namespace ZalvoVia.Mvc.Host.Models.Theme
{
    public class FontLabelModel : AbstractFontModel
    {
        /// <summary>
        /// Holds the object produced by the final dynamic lookup rather than a parsed color. It
        /// stays null when the label has no Foreground.
        /// </summary>
        public object ForeGroundColor { get; private set; }

        public string TextDecoration { get; private set; }

        public string TextAlignment { get; private set; }

        public string WhiteSpace { get; private set; }

        public string TextOverflow { get; private set; }
        public FontLabelModel(ThemeFont font, ThemeViewModel parent)
            : base(font)
        {
            var themeLabel = font as ThemeLabel;

            if (themeLabel != null)
            {
                if (!string.IsNullOrEmpty(themeLabel.Foreground)){
                    // For example "{StaticResource Buttons.Primary.Background}" becomes
                    // "Buttons.Primary.Background".
                    var foreGroundRes = themeLabel.Foreground.Replace("{StaticResource ", "").Replace("}", "");
                    // Three parts map to gradient key "Buttons", brush key "Primary" and property
                    // "Background". With four parts, the first two are joined into the gradient
                    // key. Fewer than three parts make the brushProp index throw.
                    var foreGroundResArr = foreGroundRes.Split('.');
                    var gradient = GetDynamicMember(parent, "ColorOrGardient");
                    var gradientKey = foreGroundResArr.Length > 3 ? foreGroundResArr[0] + "." + foreGroundResArr[1] : foreGroundResArr[0];
                    var brushKey = foreGroundResArr.Length > 3 ? foreGroundResArr[2] : foreGroundResArr[1];
                    var brushProp = foreGroundResArr.Length > 3 ? foreGroundResArr[3] : foreGroundResArr[2];
                    // Each lookup feeds the next, so the path order must match the nesting of the
                    // dynamic models: category, then control, then property.
                    var gradientKeyRes = GetDynamicMember(gradient, gradientKey);
                    var brushKeyRes = GetDynamicMember(gradientKeyRes, brushKey);
                    ForeGroundColor = GetDynamicMember(brushKeyRes, brushProp);
                }
                // Only a true Underlined flag gives "Underline"; otherwise the value is "none".
                TextDecoration = themeLabel.Underlined ? "Underline" : "none";
                TextAlignment = themeLabel.TextAlignment;
                // Only the exact string "NoWrap" is kept; any other value, including null, becomes
                // "Normal".
                WhiteSpace = themeLabel.TextWrapping == "NoWrap" ? "NoWrap" : "Normal";
                TextOverflow = themeLabel.TextTrimming;
            }
        }

        /// <summary>
        /// Reads a member by name through the C# runtime binder, so a DynamicObject answers through
        /// its TryGetMember. The object must be non-null, because its runtime type is the binding
        /// context. A member that is not resolved raises a RuntimeBinderException.
        /// </summary>
        private static object GetDynamicMember(object obj, string memberName)
        {
            var binder = Microsoft.CSharp.RuntimeBinder.Binder.GetMember(
                    Microsoft.CSharp.RuntimeBinder.CSharpBinderFlags.None,
                memberName,
                obj.GetType(),
                    new[] { Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfo.Create(
                        Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfoFlags.None, null) });
            var callsite = System.Runtime.CompilerServices.CallSite<Func<System.Runtime.CompilerServices.CallSite, object, object>>.Create(binder);
            return callsite.Target(callsite, obj);
        }
    }
}
