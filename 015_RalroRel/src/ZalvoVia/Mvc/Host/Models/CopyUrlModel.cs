/*
 * Holds a display page id, a heading and two bar-visibility flags, added to the members inherited
 * from BaseIntegrationModel.
 */
namespace ZalvoVia.Mvc.Host.Models
{
	public class CopyUrlModel : BaseIntegrationModel
	{
		public string DisplayPageId { get; set; }
		public string Heading { get; set; }
		public bool ShowSideBar { get; set; }
		public bool ShowTopBar { get; set; }
	}
}
