/*
 * Holds the options and current selection of one color panel, keeping the color as a Color, as a
 * DesignerColor and as strings.
 */
using System;
using System.Drawing;
using NorbeTix.UI.Utilities;

namespace ZalvoVia.Mvc.Host.Helpers
{
	public class ColorPanelModel
	{
		public ColorPanelModel(string parentInstanceId) : this()
		{
			this.ParentInstanceId = parentInstanceId;
		}

		/// <summary>
		/// Each instance draws a new GUID with its hyphens removed as the event name suffix, so the
		/// name differs per panel. The parent-id constructor runs this one first.
		/// </summary>
		public ColorPanelModel()
		{
			this.InstanceId = Guid.NewGuid().ToString().Replace("-", "");
			this.ColorPanelColorSelectedEventName = "ColorPanelColorSelectedEvent_" + this.InstanceId;
		}

		public bool ShowColorsPallete;

		public bool ShowCustomColors;

		public bool ShowRecentColors;

		public Color Color;
		
		public DesignerColor DesignerColor;

		public bool IsVisible;

		public string ParentInstanceId { get; set; }
		public string InstanceId { get; set; }

		public string ColorPanelColorSelectedEventName = string.Empty;

		public string SelectedColor = string.Empty;
		public string SelectedColorOpacity = string.Empty;
		public string ARGB = string.Empty;
	}
}
