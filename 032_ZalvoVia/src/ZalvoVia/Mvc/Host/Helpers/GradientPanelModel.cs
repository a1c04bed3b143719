/*
 * Holds the state of one gradient panel: its current designer color, a default starting gradient,
 * visibility and copy-button flags, and ids for itself, its parent and a separate gradient dialog.
 */
using System;
using System.Drawing;
using NorbeTix.UI.Utilities;
using TorveNor.ServiceLayer.Services.Theme;

namespace ZalvoVia.Mvc.Host.Helpers
{
	public class GradientPanelModel
	{
		/// <summary>
		/// this() runs first, so InstanceId already holds its new id when the event name is built
		/// from it. The parameterless constructor leaves the event name empty.
		/// </summary>
		public GradientPanelModel(string parentInstanceId) : this()
		{
			this.ParentInstanceId = parentInstanceId;
			this.GradientPanelColorChangedEventName = "GradientPanelColorChangedEvent_" + this.InstanceId;
		}

		public GradientPanelModel()
		{
			// The default is a linear gradient toward the south-east with two stops: "#FFFFFF" at
			// offset 0 and "#000000" at offset 1.
			this.InitialDesignerColor = new DesignerColor()
                        {
                                 Type = ThemeGradientType.LinearGradient
                               , GradientDirection = DesignerGradientDirection.SouthEast
                               , GradientDefinition = new DesignerGradient[] {
                                                         new DesignerGradient()
                                                         {
                                                            Color = "#FFFFFF"
                                                          , Offset = 0d
                                                         }
                                                        ,new DesignerGradient()
                                                         {
                                                            Color = "#000000"
                                                          , Offset = 1d
                                                         }
                                                        }
                        };
			// The panel and its dialog each get a separate fresh id with the hyphens removed.
			this.InstanceId = Guid.NewGuid().ToString().Replace("-", "");
			this.GradientDialogInstanceId = Guid.NewGuid().ToString().Replace("-", "");
		}

		public string ParentInstanceId { get; set; }
		public string GradientDialogInstanceId { get; set; }
		public string InstanceId { get; set; }

		public DesignerColor DesignerColor;
		public DesignerColor InitialDesignerColor;
		public bool ShowCopyButton;
		public bool IsVisible;

		public string GradientPanelColorChangedEventName = string.Empty;
	}
}
