/*
 * Holds the action panel type for a mobile action panel view.
 */
namespace ZalvoVia.Mvc.Host.Models
{
	public class MobileActionPanelModel
	{
		public MobileActionPanelModel() { }

		public MobileActionPanelModel(ActionPanelType panelType)
		{
			PanelType = panelType;
		}
		public ActionPanelType PanelType { get; set; }
	}
}
