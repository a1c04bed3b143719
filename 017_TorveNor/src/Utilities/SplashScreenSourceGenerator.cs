/*
 * Builds the source of the splash screen by filling a template with eight gradient colours and a
 * loading text. The colours start from fixed defaults. When the named theme exists and has images,
 * each image whose Name matches a fixed label replaces the matching default with its Id. The
 * static themeImages field carries the theme's images from GetSplashScreenSource to
 * GetThemeImageId, and it is reset on each call.
 */
using System;
using NVelocity;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Theme;
using TorveNor.ServiceLayer.Utilities;
using System.Linq;

namespace TorveNor.Utilities
{
    internal class SplashScreenSourceGenerator
    {
        /// <summary>
        /// This field is shared by all calls and is null whenever no theme images apply.
        /// </summary>
        private static ThemeImage[] themeImages;

        public static string GetSplashScreenSource(string themeName)
        {
            // get the theme
            ThemeData themedata = ThemeService.Instance.GetThemeDataByName(new SystemUserContext(), themeName);

            // The field is cleared first so that images from an earlier call cannot feed lookups
            // for a theme that is missing or has no images.
            themeImages = null;

            string splashScreenText = ServiceLayer.Settings.GetSettings().SplashScreenText;
            // An unset setting, either null or empty, falls back to a fixed loading text.
            if (string.IsNullOrEmpty(splashScreenText))
            {
                splashScreenText = "Decisions OS is Loading...";
            }

            String startcolor = "#FF2B3743";
            String stopcolor = "#FF95A0AD";
            String pagebackgroundstartcolor = "#2D3945";
            String pagebackgroundstopcolor = "#667380";
            String loaderbackgroundstartcolor = "#E5E5E5";
            String loadersackgroundstopcolor = "#A3A3A3";
            String loaderborderstartcolor = "#F5F5F5";
            String loaderborderstopcolor = "#CCCCCC";

            if (themedata != null)
            {
                if (themedata.Images != null)
                {
                    themeImages = themedata.Images;
                    string startcolorid = GetThemeImageId("Background Start Color");
                    string stopcolorid = GetThemeImageId("Background Stop Color");
                    string pagebackgroundstartcolorid = GetThemeImageId("Page Background Start Color");
                    string pagebackgroundstopcolorid = GetThemeImageId("Page Background Stop Color");
                    string loaderbackgroundstartcolorid = GetThemeImageId("Loader Background Start Color");
                    string loaderbackgroundstopcolorid = GetThemeImageId("Loader Background Stop Color");
                    string loaderborderstartcolorid = GetThemeImageId("Loader Border Start Color");
                    string loaderborderstopcolorid = GetThemeImageId("Loader Border Stop Color");

                    // A label with no matching image yields null from FirstOrDefault, and
                    // IsNullOrEmpty treats that like empty, so the default stays. For example, a
                    // theme with only a "Background Stop Color" image changes stopcolor and leaves
                    // the other seven colours as they were.
                    startcolor = !string.IsNullOrEmpty(startcolorid) ? startcolorid : startcolor;
                    stopcolor = !string.IsNullOrEmpty(stopcolorid) ? stopcolorid : stopcolor;
                    pagebackgroundstartcolor = !string.IsNullOrEmpty(pagebackgroundstartcolorid) ? pagebackgroundstartcolorid : pagebackgroundstartcolor;
                    pagebackgroundstopcolor = !string.IsNullOrEmpty(pagebackgroundstopcolorid) ? pagebackgroundstopcolorid : pagebackgroundstopcolor;
                    loaderbackgroundstartcolor = !string.IsNullOrEmpty(loaderbackgroundstartcolorid) ? loaderbackgroundstartcolorid : loaderbackgroundstartcolor;
                    loadersackgroundstopcolor = !string.IsNullOrEmpty(loaderbackgroundstopcolorid) ? loaderbackgroundstopcolorid : loadersackgroundstopcolor;
                    loaderborderstartcolor = !string.IsNullOrEmpty(loaderborderstartcolorid) ? loaderborderstartcolorid : loaderborderstartcolor;
                    loaderborderstopcolor = !string.IsNullOrEmpty(loaderborderstopcolorid) ? loaderborderstopcolorid : loaderborderstopcolor;
                }
            }

            VelocityContext c = new VelocityContext();
            c.Put("startcolor", startcolor);
            c.Put("stopcolor", stopcolor);
            c.Put("pagebackgroundstartcolor", pagebackgroundstartcolor);
            c.Put("pagebackgroundstopcolor", pagebackgroundstopcolor);
            c.Put("loaderbackgroundstartcolor", loaderbackgroundstartcolor);
            // The key spelling must match the variable the template reads.
            c.Put("loadersackgroundstopcolor", loadersackgroundstopcolor);
            c.Put("loaderborderstartcolor", loaderborderstartcolor);
            c.Put("loaderborderstopcolor", loaderborderstopcolor);
            c.Put("splashScreenText", splashScreenText);

            string code = TemplateGenerator.GetCodeFromTemplate(c, "TorveNor.Utilities.CodeGeneration.Templates.SilverStarter.vm");

            return code;
        }

        /// <summary>
        /// Returns the Id of the first image whose Name equals key exactly. It returns null when no
        /// image matches, or an empty string when no images were loaded.
        /// </summary>
        private static string GetThemeImageId(string key)
        {
            if (themeImages != null)
            {
                return themeImages.Where(s => s.Name == key).Select(s => s.Id).FirstOrDefault();
            }
            return string.Empty;
        }
    }
}
