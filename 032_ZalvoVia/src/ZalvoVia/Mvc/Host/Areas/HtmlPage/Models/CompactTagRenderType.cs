/*
 * Contexts for compact tag rendering; Page is first, so it is the default.
 */
namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
	public enum CompactTagRenderType
	{
		Page,
		Form,
		AdvanceSearch,
		ManageTagsActionHandler,
		DesignerItem,
		None
	}
}
