/*
 * Groups theme gradients, colors and brushes as arrays, each null until assigned.
 */
using TorveNor.ServiceLayer.Services.Theme;

namespace ZalvoVia.Mvc.Host.Helpers
{
	public class ThemeDataForJs
	{
		public ThemeGradient[] ThemeGradients = null;

		public ThemeColor[] ThemeColors = null;

		public ThemeBrush[] ThemeBrushes = null;
	}
}
