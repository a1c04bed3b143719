/*
 * Holds the state of one brushes panel: its last and current designer colors, its visibility, and
 * an event name that ends in a fresh per-instance id, so separate panels carry distinct event
 * names.
 */
using System;
using NorbeTix.UI.Utilities;

namespace ZalvoVia.Mvc.Host.Helpers
{
	public class BrushesPanel
	{
		public BrushesPanel(string parentInstanceId) : this()
		{
			this.ParentInstanceId = parentInstanceId;
		}

		private BrushesPanel()
		{
			this.InstanceId = Guid.NewGuid().ToString().Replace("-", "");
			this.BrushesPanelColorChangedEventName = "BrushesPanelColorChangedEvent_" + this.InstanceId;
		}

		public string ParentInstanceId { get; set; }
		public string InstanceId { get; set; }

		public DesignerColor LastDesignerColor;
		public DesignerColor DesignerColor;
		public bool IsVisible;

		public string BrushesPanelColorChangedEventName = string.Empty;
	}
}
