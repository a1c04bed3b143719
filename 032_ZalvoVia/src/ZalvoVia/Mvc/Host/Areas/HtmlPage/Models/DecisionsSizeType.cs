/*
 * Sizes in pixels or percentages; Pixel is the default value.
 */
namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
	public enum DecisionsSizeType
	{
		Pixel,
		Percentage
	}
}
