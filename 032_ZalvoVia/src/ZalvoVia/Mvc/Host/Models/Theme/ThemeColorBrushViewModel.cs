/*
 * Wraps a solid-color brush as a color model whose value is found by the brush's color name.
 * Lookup tries the theme's own colors first. If that misses, it loads the colors fragment through
 * ThemeHelper once and searches the helper's extra colors. An empty string stands for a name found
 * in neither place.
 */
using ZalvoVia.MVC.Host.Controllers;
using TorveNor.ServiceLayer.Services.Theme;
using System;
using System.Linq;
using ThemeHelper = ZalvoVia.MVC.Host.Controllers.ThemeHelper;

namespace ZalvoVia.Mvc.Host.Models.Theme
{
    public class ThemeColorBrushViewModel : AbstractThemeColorModel
    {
        public ThemeColorBrushViewModel(ThemeBrush themeBrush, ThemeData themeData, ThemeHelper themeHelper)
            : base(() => GetColor(themeData,themeHelper, themeBrush), themeData)
        {
            if (themeBrush == null)
                throw new ArgumentNullException("themeBrush");
        }

        /// <summary>
        /// Names are matched with ordinal equality against themeBrush.Color, and the first match
        /// wins.
        /// </summary>
        private static string GetColor(ThemeData themeData, ThemeHelper themeHelper, ThemeBrush themeBrush)
        {
            var color = themeData.Colors.FirstOrDefault(c => string.Equals(c.Name, themeBrush.Color));
            if (color != null)
            {
                return color.Color;
            }
            else
            {
                // The fragment is loaded only when LoadedFragments is null or lacks Colors.
                if (themeHelper.LoadedFragments == null || !themeHelper.LoadedFragments.Contains(FragmentType.Colors))
                {
                    themeHelper.LoadFragemtInThemeData(FragmentType.Colors, themeData);
                }
                if (themeHelper.ColorsNotInTheme != null && themeHelper.ColorsNotInTheme.Any())
                {
                    var themecolor = themeHelper.ColorsNotInTheme.FirstOrDefault(c => string.Equals(c.Name, themeBrush.Color));
                    if (themecolor != null)
                    {
                        return themecolor.Color;
                    }
                }
                return string.Empty;
            }
        }
    }
}
