/*
 * Holds a tab's visibility and selection flags, both false until set.
 */
namespace ZalvoVia.Mvc.Host.Helpers
{
	public class TabItem
	{
		public bool IsVisible;

		public bool IsSelected;
	}
}
