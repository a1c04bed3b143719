/*
 * Adapts a gradient stop into a color model, exposing its offset and supplying its color through a
 * delegate to the base class.
 */
using TorveNor.ServiceLayer.Services.Theme;
using System;

namespace ZalvoVia.Mvc.Host.Models.Theme
{
    public class ThemeGradientBreakViewModel : AbstractThemeColorModel
    {
        private ThemeGradientBreak _themeGradientBreak;

        public double Offset { get { return _themeGradientBreak.Offset; } }

        public ThemeGradientBreakViewModel(
            ThemeGradientBreak themeGradientBreak, ThemeData themeData)
            : base(() => themeGradientBreak.Color, themeData)
        {
            if (themeGradientBreak == null)
                throw new ArgumentNullException("themeGradientBreak");

            _themeGradientBreak = themeGradientBreak;
        }
    }
}
