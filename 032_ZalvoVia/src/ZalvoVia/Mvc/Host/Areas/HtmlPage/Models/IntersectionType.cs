/*
 * Intersection kinds: Data, which is the default, or Summary.
 */
namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
	public enum IntersectionType
	{
		Data,
		Summary
	}
}
